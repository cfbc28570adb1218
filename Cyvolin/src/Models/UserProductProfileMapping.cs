/*
 * One preference or allergen entry on a user profile. Its IsActive flag is bindable and can be
 * flipped by a tap command. Clone gives a shallow copy with the same values, which can be edited
 * without changing the original entry.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.Models
{
    public class UserProductProfileMapping : BaseModel
    {
        public int ProductProfileID { get; set; }
        public string Description { get; set; }
        public int SystemProductProfileTypeID { get; set; }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        [JsonIgnore]
        public ICommand CommandItemTapped
        {
            get
            {
                // The getter builds a new Command on every read. Each run flips IsActive and
                // raises that one change notice. Because the flip goes through the property, it
                // also raises its notice.
                return new Command(() =>
                {
                    IsActive = !IsActive;
                });
            }
        }

        public UserProductProfileMapping Clone()
        {
            try
            {
                return (UserProductProfileMapping)this.MemberwiseClone();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }
    }
}
