/*
 * Bindable user profile. Plain stored fields sit alongside computed display strings. Each setter
 * raises change notices both for itself and for the display properties derived from it, so bound
 * views refresh together. The display properties are marked JsonIgnore, so they are left out of
 * JSON. The constructor gives each instance a new GUID and an empty mapping list, so the
 * preference and allergen texts start as N/A rather than failing.
 */
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static Cyvolin.Enumerations;

namespace Cyvolin.Models
{
    public class User : BaseModel
    {
        private int _systemGenderID;
        private string _nickName;
        public string Nickname
        {
            get { return _nickName; }
            set { _nickName = value; OnPropertyChanged(nameof(Nickname)); }
        }
        private DateTime? _dateOfBirth;
        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
                // DisplayDateOfBirth is computed from this value, so it needs its own change
                // notice here.
                OnPropertyChanged(nameof(DisplayDateOfBirth));
            }
        }
        [JsonIgnore]
        public string DisplayDateOfBirth
        {
            get
            {
                if (DateOfBirth.HasValue)
                {
                    // The SqlDateTime minimum year, 1753, means the year is unknown.
                    // UserSignUp.SetFacebookProfile uses that year when Facebook gives no birth
                    // year. Example: 5 March 1753 shows as "05 Mar", while 5 March 1990 shows as
                    // "05 Mar 1990".
                    if (DateOfBirth.Value.Year == System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year)
                        return DateOfBirth.Value.ToString("dd MMM");
                    else
                        return DateOfBirth.Value.ToString("dd MMM yyyy");
                }
                else
                    return "";
            }
        }
        public string Email { get; set; }
        public string Mobile { get; set; }
        private string _imageURL;
        public string ImageURL { get { return _imageURL; } set { _imageURL = value; OnPropertyChanged(nameof(ImageURL)); } }
        public string Address { get; set; }

        public int SystemGenderID
        {
            get { return _systemGenderID; }
            set
            {
                _systemGenderID = value;
                OnPropertyChanged(nameof(SystemGenderID));
                OnPropertyChanged(nameof(DisplayGender));
            }
        }
        public string DisplayGender
        {
            get
            {
                // The stored int is cast straight to the enum. Values 1 to 3 get translated
                // labels; every other value falls to the untranslated "N/A".
                switch ((SystemGender)SystemGenderID)
                {
                    case SystemGender.Male:
                        return Translator.Translate("Gender_Male");
                    case SystemGender.Female:
                        return Translator.Translate("Gender_Female");
                    case SystemGender.Other:
                        return Translator.Translate("Gender_Other");
                    default:
                        return "N/A";
                }
            }
        }

        [JsonIgnore]
        public string Initials
        {
            get
            {
                // Computed again on each read from FullName, keeping at most two initials.
                // FullName is a plain auto-property and raises no change notice.
                return FullName.GetInitials(2);
            }
        }

        /// <summary>
        /// Only active mappings of type SystemProductProfileType.Preference are listed; an
        /// empty or null list gives "N/A".
        /// </summary>
        [JsonIgnore]
        public string DisplayPreferences
        {
            get
            {
                if (UserProducProfileMapping != null)
                {
                    try
                    {
                        // Example: an active Preference "Vegan", an inactive Preference "Halal"
                        // and an active Allergen "Nuts" give "Vegan". Any exception during the
                        // query is swallowed and the result becomes "N/A".
                        List<string> lst = UserProducProfileMapping.Where(x => x.SystemProductProfileTypeID == (int)SystemProductProfileType.Preference && x.IsActive).Select(x => x.Description).ToList();
                        if (lst.Count > 0)
                            return string.Join(", ", lst);
                    }
                    catch { }
                }
                return "N/A";
            }
        }
        /// <summary>
        /// Same as DisplayPreferences but for type SystemProductProfileType.Allergen.
        /// </summary>
        [JsonIgnore]
        public string DisplayAllergens
        {
            get
            {
                if (UserProducProfileMapping != null)
                {
                    try
                    {
                        // With the same three items as in DisplayPreferences, this gives "Nuts".
                        List<string> lst = UserProducProfileMapping.Where(x => x.SystemProductProfileTypeID == (int)SystemProductProfileType.Allergen && x.IsActive).Select(x => x.Description).ToList();
                        if (lst.Count > 0)
                            return string.Join(", ", lst);
                    }
                    catch { }
                }
                return "N/A";
            }
        }


        /// <summary>
        /// Unlike the display properties, these two are not JsonIgnore, so they are included when
        /// the user is serialized.
        /// </summary>
        public byte[] NewProfilePictureBytes { get; set; }
        public bool RemoveProfilePicture { get; set; }

        private bool _isAgreeNotifications;
        public bool IsAgreeNotifications
        {
            get { return _isAgreeNotifications; }
            set
            {
                _isAgreeNotifications = value;
                OnPropertyChanged(nameof(IsAgreeNotifications));
                OnPropertyChanged(nameof(DisplayIsAgreeNotifications));
            }
        }
        [JsonIgnore]
        public string DisplayIsAgreeNotifications
        {
            get
            {
                return IsAgreeNotifications ? Translator.Translate("Yes") : Translator.Translate("No");
            }
        }

        private ImageSource _newProfilePictureImageSource;
        [JsonIgnore]
        public ImageSource NewProfilePictureImageSource
        {
            get { return _newProfilePictureImageSource; }
            set { _newProfilePictureImageSource = value; OnPropertyChanged(nameof(NewProfilePictureImageSource)); }
        }

        private List<UserProductProfileMapping> _userProducProfileMapping;
        public List<UserProductProfileMapping> UserProducProfileMapping
        {
            get { return _userProducProfileMapping; }
            set
            {
                // Only assigning a new list raises these notices. Toggling IsActive on an item, or
                // adding to the list, does not refresh the two display texts.
                _userProducProfileMapping = value;
                OnPropertyChanged(nameof(UserProducProfileMapping));
                OnPropertyChanged(nameof(DisplayPreferences));
                OnPropertyChanged(nameof(DisplayAllergens));
            }
        }


        private string _facebookId;
        public string FacebookId
        {
            get { return _facebookId; }
            set { _facebookId = value; OnPropertyChanged(nameof(FacebookId)); OnPropertyChanged(nameof(FacebookStatus)); }
        }
        private string _googleId;
        public string GoogleId
        {
            get { return _googleId; }
            set { _googleId = value; OnPropertyChanged(nameof(GoogleId)); OnPropertyChanged(nameof(GoogleStatus)); }
        }

        private string _appleId;
        public string AppleId
        {
            get { return _appleId; }
            set { _appleId = value; OnPropertyChanged(nameof(AppleId)); OnPropertyChanged(nameof(AppleStatus)); }
        }


        [JsonIgnore]
        public string FacebookStatus
        {
            get
            {
                // "Connected" means only that the ID is neither null nor empty. GoogleStatus and
                // AppleStatus follow the same rule for their own IDs.
                return string.IsNullOrEmpty(FacebookId) ? Translator.Translate("SocialAccountStatus_NotConnected") : Translator.Translate("SocialAccountStatus_Connected");
            }
        }
        [JsonIgnore]
        public string GoogleStatus
        {
            get
            {
                return string.IsNullOrEmpty(GoogleId) ? Translator.Translate("SocialAccountStatus_NotConnected") : Translator.Translate("SocialAccountStatus_Connected");
            }
        }

        [JsonIgnore]
        public string AppleStatus
        {
            get
            {
                return string.IsNullOrEmpty(AppleId) ? Translator.Translate("SocialAccountStatus_NotConnected") : Translator.Translate("SocialAccountStatus_Connected");
            }
        }

        public Guid UserGUID { get; set; }
        public int UserID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Result flags travel with the model. Nothing in this class sets or reads them.
        /// </summary>
        public bool Result_IsSuccess { get; set; }
        public bool Result_IsEmailDuplicate { get; set; }
        public bool Result_IsMobileDuplicate { get; set; }



        /// <summary>
        /// These per-kind notification flags are plain auto-properties and raise no change notices.
        /// </summary>
        public bool IsAgreeNotifications_BeautyTips { get; set; }
        public bool IsAgreeNotifications_Recipes { get; set; }
        public bool IsAgreeNotifications_Events { get; set; }
        public bool IsAgreeNotifications_FeaturedProducts { get; set; }
        public bool IsAgreeNotifications_Promos { get; set; }
        public int MemberTypeID { get; set; }
        public string EmployeeCode { get; set; }
        [JsonIgnore]
        public string DisplayEmployeeCode
        {
            get
            {
                // A null or empty code shows as "N/A"; any other code is shown unchanged.
                return string.IsNullOrEmpty(EmployeeCode) ? "N/A" : EmployeeCode;
            }
        }

        public User()
        {
            // A new GUID is made for every instance, including those built during deserialization.
            // A GUID present in the JSON then overwrites it.
            UserGUID = Guid.NewGuid();
            UserProducProfileMapping = new List<UserProductProfileMapping>();
        }
    }
}
