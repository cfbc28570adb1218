/*
 * Bindable comment on a content item, where SystemTransactionTypeID and TransactionID name the
 * item being commented on. The constructor fills in the author's name and picture from the current
 * settings. CanEdit and CanDelete compare CreatedBy with the signed-in user's ID each time they
 * are read. Clone makes a shallow copy without running the constructor, so the copy keeps the
 * original author fields.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Cyvolin.Models
{
    public class UserComment : BaseModel
    {
        public int SystemTransactionTypeID { get; set; }
        /// <summary>
        /// Ignore keeps this property out of the SQLite table and JsonIgnore keeps it out of JSON.
        /// Both apply because the value is fully derived from SystemTransactionTypeID.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Enumerations.SystemTransactionType SystemTransactionType
        {
            get { return (Enumerations.SystemTransactionType)SystemTransactionTypeID; }
        }
        public int TransactionID { get; set; }
        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
                // CanSend depends on Text, so it is notified here to re-enable or disable a send
                // action bound to it.
                OnPropertyChanged(nameof(CanSend));
            }
        }

        public string Author { get; set; }

        public string Author_ProfilePictureURL { get; set; }
        [JsonIgnore]
        public string Author_Initials { get { return Author.GetInitials(2); } }

        public int CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsApproved { get; set; }


        public bool CanSend
        {
            get
            {
                return !string.IsNullOrEmpty(Text);
            }
        }
        public bool CanEdit
        {
            get
            {
                // Read from settings on every access and never notified. If the signed-in user
                // changes, bound views will not update CanEdit or CanDelete on their own.
                return CreatedBy == App.SettingsService.UserID;
            }
        }

        public bool CanDelete
        {
            get
            {
                return CreatedBy == App.SettingsService.UserID;
            }
        }

        public UserComment() : base()
        {
            try
            {
                // The nickname is used unless it is exactly the empty string, in which case
                // FullName is used. These are only defaults: when a comment is deserialized,
                // author values present in the JSON replace them.
                if (App.SettingsService.Nickname != "")
                    Author = App.SettingsService.Nickname;
                else
                    Author = App.SettingsService.FullName;
                Author_ProfilePictureURL = App.SettingsService.ImageURL;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }
        public UserComment Clone()
        {
            try
            {
                // MemberwiseClone copies fields without calling the constructor. Reference-typed
                // fields are shared with the original, not copied.
                return (UserComment)this.MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }
    }
}
