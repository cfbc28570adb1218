/*
 * Holds a photo with comments tied to a transaction, stored through SQLite and serialized as JSON.
 * The constructor passes the current settings user ID to the base table model. The computed
 * transaction type and ImageSource are excluded from both storage and serialization.
 */
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;
using SQLite;
using System.IO;
using Xamarin.Forms;

namespace Cyvolin.Models
{
    public class SnapAndSend : BaseModelTable
    {

        byte[] _pictureBytes;
        public byte[] PictureBytes
        {
            get { return _pictureBytes; }
            set
            {
                _pictureBytes = value;
                OnPropertyChanged(nameof(PictureBytes));
                // ImageSource is derived from the bytes, so it is announced too, letting a bound
                // image refresh.
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public int SystemTransactionTypeID { get; set; }
        [Ignore]
        [JsonIgnore]
        public SystemTransactionType SystemTransactionType { get { return (SystemTransactionType)SystemTransactionTypeID; } }
        public int TransactionID { get; set; }
        public string Title { get; set; }
        string _comments;
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }
        [JsonIgnore]
        [Ignore]
        public ImageSource ImageSource
        {
            get
            {
                // Null or zero-length bytes give no image. Otherwise each stream request opens a
                // new MemoryStream over the array that PictureBytes holds at that moment.
                if (PictureBytes != null && PictureBytes.Length > 0)
                    return ImageSource.FromStream(() => new MemoryStream(PictureBytes));
                else
                    return null;
            }
        }

        public SnapAndSend() : base(App.SettingsService.UserID)
        {


        }
    }

}
