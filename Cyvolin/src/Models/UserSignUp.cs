/*
 * Bindable registration form model. The user can fill it in by hand or prefill it from a Facebook,
 * Google or Apple profile. Gender is held as three separate booleans that nothing keeps mutually
 * exclusive, except where SetFacebookProfile sets all three. Password, ConfirmPassword and the OTP
 * input are JsonIgnore, so they are never serialized, while PasswordEncrypted is. Each profile
 * setter overwrites only the fields it touches. Any exception in a setter is logged and rethrown
 * to the caller.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using Plugin.GoogleClient.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Cyvolin.Models
{
    public class UserSignUp : BaseModel
    {
        public int UserSignUpID { get; set; }
        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                OnPropertyChanged(nameof(FirstName));
                // Initials is computed from both name parts, so each name setter raises its notice
                // as well.
                OnPropertyChanged(nameof(Initials));
            }
        }
        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                OnPropertyChanged(nameof(LastName));
                OnPropertyChanged(nameof(Initials));
            }
        }
        private string _nickName;
        public string Nickname
        {
            get { return _nickName; }
            set { _nickName = value; OnPropertyChanged(nameof(Nickname)); }
        }
        [JsonIgnore]
        public string Initials
        {
            get
            {
                // A null name part interpolates as an empty string, and Trim removes the leftover
                // space. Example: FirstName "Ann" with LastName null gives "Ann" before initials
                // are taken.
                return $"{FirstName} {LastName}".Trim().GetInitials(2);
            }
        }
        private DateTime? _dateOfBirth;
        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set {
                _dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
                OnPropertyChanged(nameof(DisplayDateOfBirth));
            }
        }
        [JsonIgnore]
        public string DisplayDateOfBirth
        {
            get
            {
                // Unlike User.DisplayDateOfBirth, this always shows the year, including the 1753
                // placeholder year that SetFacebookProfile may set.
                if (DateOfBirth.HasValue)
                    return DateOfBirth.Value.ToString("dd MMM yyyy");
                else
                    return "";
            }
        }
        /// <summary>
        /// These plain-text fields stay on the device side only. PasswordEncrypted is the password
        /// field that goes into JSON.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }
        [JsonIgnore]
        public string ConfirmPassword { get; set; }
        private string _email;
        public string Email
        {
            get
            { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        public string Mobile { get; set; }
        public string Address { get; set; }

        private bool _isGenderMale;
        private bool _isGenderFemale;
        private bool _isGenderOther;
        /// <summary>
        /// Each setter raises only its own notice and leaves the other two flags alone.
        /// </summary>
        public bool IsGenderMale { get { return _isGenderMale; } set { _isGenderMale = value; OnPropertyChanged(nameof(IsGenderMale)); } }
        public bool IsGenderFemale { get { return _isGenderFemale; } set { _isGenderFemale = value; OnPropertyChanged(nameof(IsGenderFemale)); } }
        public bool IsGenderOther { get { return _isGenderOther; } set { _isGenderOther = value; OnPropertyChanged(nameof(IsGenderOther)); } }

        private bool _isAgreeTermsAndConditions;
        public bool IsAgreeTermsAndConditions
        {
            get { return _isAgreeTermsAndConditions; }
            set { _isAgreeTermsAndConditions = value; OnPropertyChanged(nameof(IsAgreeTermsAndConditions)); }
        }
        private bool _isAgreeNotifications;
        public bool IsAgreeNotifications
        {
            get { return _isAgreeNotifications; }
            set { _isAgreeNotifications = value; OnPropertyChanged(nameof(IsAgreeNotifications)); }
        }

        public string PasswordEncrypted { get; set; }


        [JsonIgnore]
        public string OTP_Input_String { get; set; }

        public byte[] NewProfilePictureBytes { get; set; }
        private ImageSource _newProfilePictureImageSource;
        [JsonIgnore]
        public ImageSource NewProfilePictureImageSource
        {
            get { return _newProfilePictureImageSource; }
            set { _newProfilePictureImageSource = value; OnPropertyChanged(nameof(NewProfilePictureImageSource)); }
        }

        public string FacebookId { get; set; }
        public string GoogleId { get; set; }
        public string AppleId { get; set; }

        public bool Result_IsSuccess { get; set; }
        public bool Result_IsEmailDuplicate { get; set; }
        public bool Result_IsMobileDuplicate { get; set; }


        public List<UserProductProfileMapping> UserProductProfileMappings { get; set; }

        public UserSignUp()
        {
            try
            {
                // Notifications are opt-in by default, but terms must be accepted explicitly. The
                // assignments go through the properties, so the notices fire on construction.
                IsAgreeNotifications = true;
                IsAgreeTermsAndConditions = false;
                DateOfBirth = null;
                // An empty list rather than null, so callers can add mappings straight away.
                UserProductProfileMappings = new List<UserProductProfileMapping>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }

        public void SetFacebookProfile(FacebookProfile fb)
        {
            try
            {
                FacebookId = fb.Id;
                // Email and the names are overwritten even when Facebook returns null for them.
                // The nickname is set from the first name.
                Email = fb.Email;
                FirstName = fb.FirstName;
                LastName = fb.LastName;
                Nickname = fb.FirstName;
                // Exactly one flag ends up true when SystemGender is Male, Female or Other, and
                // none does for any other value.
                IsGenderMale = fb.SystemGender == Enumerations.SystemGender.Male;
                IsGenderFemale = fb.SystemGender == Enumerations.SystemGender.Female;
                IsGenderOther = fb.SystemGender == Enumerations.SystemGender.Other;
                // A date is built only when both month and day are present, with a missing year
                // replaced by 1753. A 29 February birthday without a year throws, because 1753 is
                // not a leap year; the catch block logs that exception and rethrows it.
                if (fb.Birthday_Month != null && fb.Birthday_Day != null)
                    DateOfBirth = new DateTime(fb.Birthday_Year ?? System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year, fb.Birthday_Month.Value, fb.Birthday_Day.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }

        public void SetGoogleProfile(GoogleUser gg)
        {
            try
            {
                // Only the ID, email and names are copied. Gender and date of birth keep whatever
                // values they already had.
                GoogleId = gg.Id;
                Email = gg.Email;
                FirstName = gg.GivenName;
                LastName = gg.FamilyName;
                Nickname = gg.GivenName;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }

        public void SetAppleProfile(AppleAccount ap)
        {
            try
            {
                // This sets IsGenderOther without clearing IsGenderMale or IsGenderFemale.
                IsGenderOther = true;
                AppleId = ap.UserId;
                Email = ap.Email;
                // A null Name throws here and is logged and rethrown. An empty Name leaves both
                // name fields unchanged. Nickname is never set by this method.
                if (ap.Name.Length > 0)
                {
                    List<string> nameArr = ap.Name.Split(' ').ToList();
                    if (nameArr.Count > 0)
                    {
                        // The name is split on single spaces. Example: "Ann Lee" becomes first
                        // name Ann and last name Lee. "Ann Marie Lee", with three parts, goes
                        // whole into FirstName and leaves LastName untouched.
                        if (nameArr.Count == 2)
                        {
                            FirstName = nameArr[0];
                            LastName = nameArr[1];
                        }
                        else
                        {
                            FirstName = ap.Name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }
    }
}
