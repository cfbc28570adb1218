/*
 * Drives a four-step sign-up screen (profile, contact, preferences, allergens) that fills a
 * UserSignUp, checks each step before moving on, and finally registers the account and logs the
 * user in. CurrentStep is the shared state: its setter refreshes the step flags, title and
 * counter, Next validates the current step and advances it, and GoBackAsync steps back or leaves
 * the page. InitializeAsync picks the sign-up mode from the navigation data; Facebook and Google
 * profiles prefill the form and jump to the first step that still fails validation, while an Apple
 * account goes straight to SignUp. In Email mode the Contact step opens an OTP modal, and a
 * successful OTPResult passed to InitializeAsync re-enters Next. Preferences and allergens are
 * fetched when the Preferences step is reached and are attached to the user only inside SignUp.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Models;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Cyvolin.Views;
using Plugin.GoogleClient.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class SignUpViewModel : ViewModelBase
    {
        #region consts

        #endregion

        #region members

        private int _step;
        private UserSignUp _user;
        /// <summary>
        /// Backing list for the Preferences step, filled by LoadUserProductMapping and copied into
        /// the user's mappings at sign-up.
        /// </summary>
        private ObservableCollection<UserProductProfileMapping> _userProductProfileMapping_Preference;
        /// <summary>
        /// Backing list for the Allergens step; its property setter also recomputes the "no
        /// allergens" flag.
        /// </summary>
        private ObservableCollection<UserProductProfileMapping> _userProductProfileMappings_Allergen;
        private SignUpStep _currentStep;

        private ObservableCollection<Month> _months;
        private ObservableCollection<int> _days;
        private ObservableCollection<int> _years;

        /// <summary>
        /// The date of birth is picked in three parts; a null year or day means not chosen yet, and
        /// the full date is only built in ValidateProfile.
        /// </summary>
        private Month _selectedMonth;
        private int? _selectedYear;
        private int? _selectedDay;

        /// <summary>
        /// Backs the "no allergens" option, kept in step with the allergen list by both property
        /// setters.
        /// </summary>
        private bool _isAllergensNone;

        /// <summary>
        /// Decides whether a password is asked for and which lookup finds the new account after
        /// sign-up.
        /// </summary>
        private Enumerations.SystemLoginType _signUpMode;

        #endregion
        #region services

        private readonly ISignUpService SignUpService;
        private readonly IUserSessionService UserSessionService;
        private readonly IUserProductProfileMappingService UserProductProfileMappingService;
        private readonly IUserService UserService;

        #endregion
        #region public properties

        /// <summary>
        /// Step flags for view bindings; they have no setters, so the CurrentStep setter raises
        /// their change events.
        /// </summary>
        public bool IsStepProfile => CurrentStep == SignUpStep.Profile;
        public bool IsStepContact => CurrentStep == SignUpStep.Contact;
        public bool IsStepPreferences => CurrentStep == SignUpStep.Preferences;
        public bool IsStepAllergens => CurrentStep == SignUpStep.Allergens;

        /// <summary>
        /// True on the first two steps only.
        /// </summary>
        public bool IsStep_ProfileContactVerification => CurrentStep == SignUpStep.Profile || CurrentStep == SignUpStep.Contact;
        public UserSignUp User
        {
            get => _user;
            set
            {
                _user = value; OnPropertyChanged(nameof(User)); }
        }

        /// <summary>
        /// Title, SubTitle and the IsStep flags are computed from this value, so each is raised
        /// here; without these calls bound views would keep showing the previous step.
        /// </summary>
        public SignUpStep CurrentStep
        {
            get => _currentStep;
            set
            {
                _currentStep = value; OnPropertyChanged();

                OnPropertyChanged(nameof(IsStep_ProfileContactVerification));
                OnPropertyChanged(nameof(IsStepProfile));
                OnPropertyChanged(nameof(IsStepContact));
                OnPropertyChanged(nameof(IsStepPreferences));
                OnPropertyChanged(nameof(IsStepAllergens));

                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(SubTitle));
            }
        }

        /// <summary>
        /// Each of the four steps has its own translated heading; any other value falls back to the
        /// general sign-up title.
        /// </summary>
        public string Title
        {
            get
            {
                switch (CurrentStep)
                {
                    case SignUpStep.Profile: return Translator.Translate("SignUpProfile");
                    case SignUpStep.Contact: return Translator.Translate("SignUpContact");
                    case SignUpStep.Preferences: return Translator.Translate("SignUpPreferences");
                    case SignUpStep.Allergens: return Translator.Translate("SignUpAllergens");
                    default: return Translator.Translate("SignUp");
                }
            }
        }

        /// <summary>
        /// Position within the four steps, e.g. Contact shows "2/4"; any other value shows an empty
        /// string.
        /// </summary>
        public string SubTitle
        {
            get
            {
                switch (CurrentStep)
                {
                    case SignUpStep.Profile: return "1/4";
                    case SignUpStep.Contact: return "2/4";
                    case SignUpStep.Preferences: return "3/4";
                    case SignUpStep.Allergens: return "4/4";
                    default: return "";
                }
            }
        }

        public ObservableCollection<Month> Months
        {
            get
            {
                return _months;
            }
            set
            {
                _months = value;
                OnPropertyChanged(nameof(Months));
            }
        }

        public ObservableCollection<int> Days
        {
            get
            {
                return _days;
            }
            set
            {
                _days = value;
                OnPropertyChanged(nameof(Days));
            }
        }

        public ObservableCollection<int> Years
        {
            get
            {
                return _years;
            }
            set
            {
                _years = value;
                OnPropertyChanged(nameof(Years));
            }
        }

        /// <summary>
        /// Changing the month rebuilds the Days list and may clear the chosen day.
        /// </summary>
        public Month SelectedMonth
        {
            get
            {
                return _selectedMonth;
            }
            set
            {
                _selectedMonth = value;
                OnPropertyChanged(nameof(SelectedMonth));

                RefreshDaysSource();
            }
        }

        /// <summary>
        /// The year is passed to GetDaysSource along with the month, so changing it also rebuilds
        /// Days; clearing it to null rebuilds the list without a year.
        /// </summary>
        public int? SelectedYear
        {
            get
            {
                return _selectedYear;
            }
            set
            {
                _selectedYear = value;
                OnPropertyChanged(nameof(SelectedYear));

                RefreshDaysSource();
            }
        }

        public int? SelectedDay
        {
            get
            {
                return _selectedDay;
            }
            set
            {
                _selectedDay = value;
                OnPropertyChanged(nameof(SelectedDay));
            }
        }

        #endregion
        #region commands

        /// <summary>
        /// Copies the text passed with the command into Nickname, so the nickname follows the first
        /// name while it is entered.
        /// </summary>
        public ICommand CommandFirstnameChanged
        {
            get => new Command<string>((param) =>
            {
                this.User.Nickname = param;
            });
        }

        public ICommand CommandDateOfBirthFocused
        {
            get => new Command(() => OnDateOfBirthFocused());
        }

        public ICommand CommandSingInTapped
        {
            get => new Command(() => OnSignInTapped());
        }

        public ICommand CommandProfilePictureTapped
        {
            get => new Command(() => OnProfilePictureTapped());
        }

        public ICommand CommandTermsAndConditionsTapped
        {
            get => new Command(() => OnTermsAndConditionsTapped());
        }

        public ICommand CommandPrivacyPolicyTapped
        {
            get => new Command(() => OnPrivacyPolicyTapped());
        }
        #endregion
        #region public properties
        /// <summary>
        /// Result of the email OTP check; Next reads it on the Contact step and sets it back to
        /// null once it has been used.
        /// </summary>
        public OTPResult OTPResult { get; set; }

        public ObservableCollection<UserProductProfileMapping> UserProductProfileMappings_Preference
        {
            get
            {
                return _userProductProfileMapping_Preference;
            }
            set
            {
                _userProductProfileMapping_Preference = value;
                OnPropertyChanged(nameof(UserProductProfileMappings_Preference));
            }
        }

        /// <summary>
        /// Assigning a list sets IsAllergensNone to true when no entry is active, including an
        /// empty list, and to false when the value is null or at least one entry is active.
        /// Example: three allergens, none active, gives true.
        /// </summary>
        public ObservableCollection<UserProductProfileMapping> UserProductProfileMappings_Allergen
        {
            get
            {
                return _userProductProfileMappings_Allergen;
            }
            set
            {
                _userProductProfileMappings_Allergen = value;

                if (value != null && value.Where(x => x.IsActive == true).Count() == 0)
                    IsAllergensNone = true;
                else
                    IsAllergensNone = false;

                OnPropertyChanged(nameof(UserProductProfileMappings_Allergen));
            }
        }

        /// <summary>
        /// Setting true clears IsActive on every allergen in the list; setting false leaves the
        /// entries as they are, so nothing is switched back on.
        /// </summary>
        public bool IsAllergensNone
        {
            get
            {
                return _isAllergensNone;
            }
            set
            {
                _isAllergensNone = value;

                if (value && UserProductProfileMappings_Allergen != null)
                {
                    foreach (var m in UserProductProfileMappings_Allergen)
                        m.IsActive = false;
                }

                OnPropertyChanged(nameof(IsAllergensNone));
            }
        }

        #endregion
        #region commands

        /// <summary>
        /// Runs Next, which validates the current step and either advances, opens the OTP modal or
        /// submits.
        /// </summary>
        public ICommand CommandNext
        {
            get
            {
                return new Command(() => Next());
            }
        }

        /// <summary>
        /// Clearing the year goes through the SelectedYear setter, so the day list is rebuilt; with
        /// no year, ValidateProfile falls back to the year of SqlDateTime.MinValue.
        /// </summary>
        public ICommand CommandClearYear
        {
            get
            {
                return new Command(() => SelectedYear = null);
            }
        }

        /// <summary>
        /// Flips the "no allergens" flag; turning it on deactivates every allergen through the
        /// property setter.
        /// </summary>
        public ICommand CommandAllergensNoneTapped
        {
            get
            {
                return new Command(() => IsAllergensNone = !IsAllergensNone);
            }
        }

        /// <summary>
        /// Toggles the terms flag that Next requires on the Allergens step before it submits.
        /// </summary>
        public ICommand CommandIsAgreeTermsAndConditionsTapped
        {
            get
            {
                return new Command(() => User.IsAgreeTermsAndConditions = !User.IsAgreeTermsAndConditions);
            }
        }

        public ICommand CommandIsAgreeNotificationsTapped
        {
            get
            {
                return new Command(() => User.IsAgreeNotifications = !User.IsAgreeNotifications);
            }
        }

        #endregion
        #region mode

        /// <summary>
        /// IsPasswordRequired depends on this mode, so its change is raised here as well.
        /// </summary>
        internal Enumerations.SystemLoginType SignUpMode
        {
            get => _signUpMode;
            set
            {
                _signUpMode = value;
                OnPropertyChanged(nameof(SignUpMode));
                OnPropertyChanged(nameof(IsPasswordRequired));
            }
        }

        /// <summary>
        /// Email and Mobile modes need a password in the Profile step; social modes do not.
        /// </summary>
        public bool IsPasswordRequired
        {
            get
            {
                return SignUpMode == Enumerations.SystemLoginType.Email
                    || SignUpMode == Enumerations.SystemLoginType.Mobile;
            }
        }

        #endregion
        #region constructor

        /// <summary>
        /// Starts on the Profile step with an empty UserSignUp and fills the year and month
        /// pickers; any exception is handled here instead of escaping construction.
        /// </summary>
        public SignUpViewModel(
            INavigationService navigationService,
            ISignUpService signUpService,
            IUserSessionService userSessionService,
            IUserProductProfileMappingService userProductProfileMappingService,
            IUserService userService) :
            base(navigationService)
        {
            try
            {


                this.CurrentStep = SignUpStep.Profile;
                this.User = new UserSignUp();

                this.SignUpService = signUpService;
                this.UserSessionService = userSessionService;
                this.UserProductProfileMappingService = userProductProfileMappingService;
                this.UserService = userService;

                UserProductProfileMappings_Preference = new ObservableCollection<UserProductProfileMapping>();
                // Assigning an empty allergen list makes IsAllergensNone true from the start,
                // since no entry is active.
                UserProductProfileMappings_Allergen = new ObservableCollection<UserProductProfileMapping>();

                //Dob
                int minimumYear = 1900;
                // Years run from 1900 up to the current year, taken from the device clock.
                int currentYear = DateTime.Now.Date.Year;

                Years = new ObservableCollection<int>(Functions.GetYearsSouce(minimumYear, currentYear));
                Months = new ObservableCollection<Month>(Functions.GetMonthsSouce());
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
        #region public methods

        /// <summary>
        /// The hardware back button follows the same rules as GoBackAsync.
        /// </summary>
        public override async Task HardwareBackButtonPressedAsync()
        {
            try
            {
                await this.GoBackAsync();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// On the Profile step the page itself is left; on later steps the view model only steps
        /// back one stage through CurrentStep.Previous(), keeping what was entered.
        /// </summary>
        public override async Task GoBackAsync(object parameter = null)
        {
            try
            {
                if (CurrentStep == SignUpStep.Profile)
                    await base.GoBackAsync(parameter);
                else
                {
                    CurrentStep = CurrentStep.Previous();
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Navigation data is checked by type: an OTPResult for the email check, or a profile from
        /// one of the social sign-ins.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                //DATA
                if (navigationData is OTPResult result)
                {
                    this.OTPResult = result;
                    // A successful OTP result runs Next at once; on the Contact step in Email mode
                    // Next uses the result and moves on to Preferences without another tap.
                    if (result.IsSuccessful == true)
                        Next();
                }
                else
                    this.OTPResult = null;

                //MODE
                SignUpMode = Enumerations.SystemLoginType.Email;

                if (navigationData is Models.FacebookProfile fb)
                {
                    SignUpMode = Enumerations.SystemLoginType.Facebook;
                    SetFacebookProfile(fb);
                }

                if (navigationData is GoogleUser gg)
                {
                    SignUpMode = Enumerations.SystemLoginType.Google;
                    SetGoogleProfile(gg);
                }

                if (navigationData is AppleAccount ap)
                {
                    SignUpMode = Enumerations.SystemLoginType.Apple;
                    SetAppleProfile(ap);
                }

                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Prefills the form from a Facebook profile, then moves the user to the first step that
        /// still fails validation, or to Preferences when none does.
        /// </summary>
        public void SetFacebookProfile(Models.FacebookProfile fb)
        {
            try
            {
                this.User.SetFacebookProfile(fb);

                //Dob
                this.SelectedYear = fb.Birthday_Year;
                this.SelectedDay = fb.Birthday_Day;

                if (fb.Birthday_Month.HasValue)
                    this.SelectedMonth = this.Months.Where(x => x.ID == fb.Birthday_Month.Value).FirstOrDefault();

                //Redirect to error field
                var errors = ValidateProfile();
                if (errors.Count > 0)
                {
                    this.CurrentStep = SignUpStep.Profile;
                    return;
                }

                errors = ValidateContact();
                if (errors.Count > 0)
                {
                    this.CurrentStep = SignUpStep.Contact;
                    return;
                }

                // Both steps passed, so the form skips ahead to Preferences and starts loading the
                // mappings for it.
                this.CurrentStep = SignUpStep.Preferences;
                //Load Preferences
                this.LoadUserProductMapping();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                // Logged here and thrown again, so the handler in InitializeAsync decides how the
                // failure is reported.
                throw ex;
            }
        }

        /// <summary>
        /// Like the Facebook path but without a birthday; ValidateProfile needs a month and day, so
        /// unless both are already selected the user lands on the Profile step.
        /// </summary>
        void SetGoogleProfile(GoogleUser gg)
        {
            try
            {
                this.User.SetGoogleProfile(gg);

                //Redirect to error field
                var errors = ValidateProfile();
                if (errors.Count > 0)
                {
                    this.CurrentStep = SignUpStep.Profile;
                    return;
                }

                errors = ValidateContact();
                if (errors.Count > 0)
                {
                    this.CurrentStep = SignUpStep.Contact;
                    return;
                }

                this.CurrentStep = SignUpStep.Preferences;
                //Load Preferences
                this.LoadUserProductMapping();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The Apple path runs no step validation; whatever SetAppleProfile filled in is submitted
        /// at once through SignUp.
        /// </summary>
        void SetAppleProfile(AppleAccount ap)
        {
            try
            {
                this.User.SetAppleProfile(ap);

                SignUp();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Returns translated messages for every missing profile field; an empty list means the
        /// step passes. As a side effect it writes the date of birth onto User.
        /// </summary>
        private List<string> ValidateProfile()
        {
            try
            {
                var errors = new List<string>();

                // At least one of the three gender flags must be set.
                if (User.IsGenderMale == false && User.IsGenderFemale == false && User.IsGenderOther == false)
                    errors.Add(Translator.Translate("Gender") + " " + Translator.Translate("IsRequired"));

                // Names are trimmed first, so input made only of spaces counts as missing.
                if (String.IsNullOrEmpty(User.FirstName?.Trim()))
                    errors.Add(Translator.Translate("Firstname") + " " + Translator.Translate("IsRequired"));

                if (String.IsNullOrEmpty(User.LastName?.Trim()))
                    errors.Add(Translator.Translate("Lastname") + " " + Translator.Translate("IsRequired"));

                if (String.IsNullOrEmpty(User.Nickname?.Trim()))
                    errors.Add(Translator.Translate("Nickname") + " " + Translator.Translate("IsRequired"));

                // The date is built from the picker parts and replaces any value set elsewhere.
                // Example: month ID 3, day 15 and no year gives 15 March 1753, the year of
                // SqlDateTime.MinValue.
                if (SelectedMonth == null || SelectedDay == null)
                    errors.Add(Translator.Translate("DateOfBirth") + " " + Translator.Translate("IsRequired"));
                else
                    User.DateOfBirth = new DateTime(SelectedYear ?? SqlDateTime.MinValue.Value.Year, SelectedMonth.ID, SelectedDay ?? 1);

                return errors;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Only presence of the email is checked here, after trimming; no format check is made.
        /// </summary>
        private List<string> ValidateContact()
        {
            try
            {
                var errors = new List<string>();

                if (String.IsNullOrEmpty(User.Email?.Trim()))
                    errors.Add(Translator.Translate("Email") + " " + Translator.Translate("IsRequired"));

                return errors;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Validates the current step, shows all errors together, and otherwise advances one step
        /// or, on Allergens, submits. Errors are collected per step, so only the current step's
        /// rules apply.
        /// </summary>
        async void Next()
        {
            if (IsBusy) return;

            try
            {
                List<string> errors = new List<string>();

                // Profile errors come first; the password checks below add to them, and they run
                // only in Email and Mobile modes.
                if (CurrentStep == SignUpStep.Profile)
                {
                    errors = ValidateProfile();

                    if (IsPasswordRequired)
                    {
                        // ConfirmPassword is not trimmed, so
                        // a confirmation made only of spaces counts as given and then fails the
                        // match check.
                        if (String.IsNullOrEmpty(User.Password?.Trim()))
                        {
                            errors.Add(Translator.Translate("Password") + " " + Translator.Translate("IsRequired"));
                        }
                        else if (String.IsNullOrEmpty(User.ConfirmPassword))
                        {
                            errors.Add(Translator.Translate("ConfirmPassword") + " " + Translator.Translate("IsRequired"));
                        }
                        else if (User.Password != User.ConfirmPassword)
                        {
                            errors.Add(Translator.Translate("MSG_ConfirmPasswordError"));
                        }
                        else
                        {
                            var passwordValidityService = new PasswordValidityService();
                            var passErrors = new List<string>();
                            // The service reports its messages through the ref list; they are
                            // added only when it rejects the password.
                            var validPassword = passwordValidityService.Validate(User.Password, ref passErrors);
                            if (validPassword == false)
                                errors.AddRange(passErrors);
                        }
                    }
                }
                else if (CurrentStep == SignUpStep.Contact)
                {
                    errors = ValidateContact();
                    if (SignUpMode == Enumerations.SystemLoginType.Email)
                    {
                        // In Email mode, Contact only advances after a successful OTP result.
                        // Without one, and with no errors to show, the OTP modal opens and Next
                        // returns. The result is cleared once used, so any later pass through
                        // Contact asks for verification again.
                        if (errors.Count == 0 && (OTPResult == null || OTPResult.IsSuccessful != true))
                        {
                            Functions.Analytics_TrackEvent("SignUp_3_Verification");
                            await NavigateToModalAsync<OTPViewModel>(User.Email.Trim());
                            return;
                        }
                        else
                            OTPResult = null;
                    }
                }

                // On the last step the only rule is that the terms were accepted.
                if (CurrentStep == SignUpStep.Allergens)
                {
                    if (User.IsAgreeTermsAndConditions == false)
                        errors.Add(Translator.Translate("MSG_TermsAndConditionsMustBeAgreed"));
                }

                //ERRORS
                if (errors.Count > 0)
                {
                    // Every error of the step is shown in one dialog and the step stays unchanged.
                    MessageDialog.Show(errors);
                    return;
                }

                //NEXT
                if (CurrentStep == SignUpStep.Allergens)
                {
                    // Allergens is the final step, so passing it submits instead of advancing.
                    SignUp();
                }
                else
                {
                    // Moves forward one stage and records an analytics event for the step reached.
                    CurrentStep = CurrentStep.Next();

                    switch (CurrentStep)
                    {
                        case SignUpStep.Contact:
                            Functions.Analytics_TrackEvent("SignUp_2_Contact");
                            break;
                        case SignUpStep.Preferences:
                            Functions.Analytics_TrackEvent("SignUp_4_Preferences");
                            break;
                        case SignUpStep.Allergens:
                            Functions.Analytics_TrackEvent("SignUp_5_Allergens");
                            break;
                    }

                    if (CurrentStep == SignUpStep.Preferences)
                    {
                        // Preferences and allergens are fetched only on reaching Preferences;
                        // going back and forward again fetches them anew.
                        LoadUserProductMapping();
                    }
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Submits the collected sign-up, then logs the new account in and replaces the main page
        /// with the app shell. If the account is created but login fails, the user is sent to the
        /// login page instead.
        /// </summary>
        private async void SignUp()
        {
            if (IsBusy) return;

            try
            {
                // Without a connection it returns before anything is sent; the true argument is
                // passed through to the helper.
                if (!await Functions.IsInternetAvailableAsync(true)) { return; ; }

                try
                {
                    // IsLoading is cleared in the finally block, whether the request succeeds, is
                    // refused or throws.
                    IsLoading = true;

                    Functions.Analytics_TrackEvent("SignUp_6_Finalizing");

                    // The password is hashed with a fixed key before sending. In social modes
                    // Password is unset, so the hash of an empty password is sent.
                    User.PasswordEncrypted = Encryption.GenerateHash(
                        this.User.Password ?? "", Definitions.PasswordKey);

                    // Preferences and allergens replace the mappings of an earlier attempt, for
                    // example one refused for a duplicate email, so none is sent twice.
                    User.UserProductProfileMappings.Clear();
                    if (UserProductProfileMappings_Preference != null && UserProductProfileMappings_Preference.Count > 0)
                        User.UserProductProfileMappings.AddRange(UserProductProfileMappings_Preference);
                    if (UserProductProfileMappings_Allergen != null && UserProductProfileMappings_Allergen.Count > 0)
                        User.UserProductProfileMappings.AddRange(UserProductProfileMappings_Allergen);

                    // A null result ends the attempt with no message and no page change.
                    var signUpResult = await SignUpService.SignUpAsync(User);
                    if (signUpResult != null)
                    {
                        if (signUpResult.Result_IsSuccess)
                        {
                            Functions.Analytics_TrackEvent("SignUp_7_Finalized");

                            Models.User newUser = null;
                            // The new account is looked up by the identifier that matches how it
                            // was created; any other mode leaves newUser null and takes the
                            // fallback below.
                            switch (this.SignUpMode)
                            {
                                case Enumerations.SystemLoginType.Email:
                                    newUser = await this.UserService.GetUser_ByMail_Async(signUpResult.Email, true);
                                    break;
                                case Enumerations.SystemLoginType.Facebook:
                                    newUser = await this.UserService.GetUser_ByFacebookId_Async(signUpResult.FacebookId, true);
                                    break;
                                case Enumerations.SystemLoginType.Google:
                                    newUser = await this.UserService.GetUser_ByGoogleId_Async(signUpResult.GoogleId, true);
                                    break;
                                case Enumerations.SystemLoginType.Apple:
                                    newUser = await this.UserService.GetUser_ByAppleId_Async(signUpResult.AppleId, true);
                                    break;
                            }

                            if (newUser != null)
                            {
                                // The new user is stored and the saved credentials are emptied;
                                // the password is then fetched from the server and stored before
                                // the login call.
                                App.SettingsService.SetUser(newUser);
                                App.SettingsService.Username = "";
                                App.SettingsService.Password = "";

                                var password = await UserService.GetMyPassword();
                                if (password != null)
                                {
                                    App.SettingsService.Password = password;

                                    // Success is judged by the settings' IsLoggedIn flag, not by
                                    // the returned session.
                                    UserSession loginResult = await UserSessionService.LoginAsync(SignUpMode);
                                    if (App.SettingsService.IsLoggedIn)
                                    {
                                        // The shell view model is cleaned up before a new
                                        // AppShellView becomes the main page; the login and
                                        // sign-up view models are cleaned up after the switch.
                                        ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
                                        Application.Current.MainPage = new AppShellView();

                                        ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                                        ViewModelLocator.Cleanup(typeof(SignUpViewModel), true);
                                        return;
                                    }
                                }
                            }

                            // Reached when the lookup, password fetch or login did not succeed;
                            // the account already exists, so the user is sent to the login page.
                            MessageDialog.Show(Translator.Translate("MSG_AccountCreatedButCouldNotLogin"));

                            Application.Current.MainPage = new NavigationPage(new LoginView());

                            ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                            ViewModelLocator.Cleanup(typeof(SignUpViewModel), true);
                        }
                        else
                        {
                            // A duplicate email is checked before a duplicate mobile number, so
                            // only the first matching message is shown.
                            if (signUpResult.Result_IsEmailDuplicate == true)
                            {
                                MessageDialog.Show(Translator.Translate("EmailAlreadyExists"));
                            }
                            else if (signUpResult.Result_IsMobileDuplicate == true)
                            {
                                MessageDialog.Show(Translator.Translate("MobileAlreadyExists"));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
                }
                finally
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Fetches all product-profile mappings and splits them into preferences and allergens. It
        /// works only on the Preferences and Allergens steps; the check at the top also ends the
        /// retries below once the user leaves them.
        /// </summary>
        private async void LoadUserProductMapping()
        {
            if (CurrentStep != SignUpStep.Preferences && CurrentStep != SignUpStep.Allergens)
                return;
            // With no connection it calls itself again; the retry repeats for as long as the step
            // check passes and the connection is missing.
            if (!await Functions.IsInternetAvailableAsync(true)) { LoadUserProductMapping(); return; }
            try
            {
                IsLoading = true;

                List<UserProductProfileMapping> mappings = null;

                try
                {
                    // Errors from the fetch are handled here and leave mappings null, which
                    // triggers the retry below.
                    mappings = await UserProductProfileMappingService.GetItemsLiveAsync(null);
                }
                catch (Exception ex)
                {
                    JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
                }

                if (mappings == null)
                {
                    LoadUserProductMapping();
                    return;
                }

                // An empty list leaves both current collections as they are.
                if (mappings.Count > 0)
                {
                    // Entries are split by type ID; entries of any other type are dropped.
                    // Replacing the allergen list recomputes IsAllergensNone.
                    this.UserProductProfileMappings_Preference = new ObservableCollection<UserProductProfileMapping>(mappings.Where(x => x.SystemProductProfileTypeID == (int)Enumerations.SystemProductProfileType.Preference));
                    this.UserProductProfileMappings_Allergen = new ObservableCollection<UserProductProfileMapping>(mappings.Where(x => x.SystemProductProfileTypeID == (int)Enumerations.SystemProductProfileType.Allergen));
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Asks for a date starting from the current value; cancelling returns no value and leaves
        /// it unchanged. ValidateProfile later replaces this date with the one built from the
        /// pickers when those are complete.
        /// </summary>
        private async void OnDateOfBirthFocused()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                DateTime? dateResult = await MessageDialog.PromptDateAsync(Translator.Translate("DateOfBirth"), User.DateOfBirth);
                if (dateResult.HasValue)
                    this.User.DateOfBirth = dateResult.Value.Date;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces the whole main page with a new login page, so the sign-up screen and its
        /// navigation stack are left behind.
        /// </summary>
        private void OnSignInTapped()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;
                Application.Current.MainPage = new NavigationPage(new LoginView());
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Offers camera, gallery and, when a picture exists, removal; the picture is kept both as
        /// bytes and as an image source for display.
        /// </summary>
        private async void OnProfilePictureTapped()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                List<string> buttons = new List<string>();
                buttons.Add(Translator.Translate("TakePicture"));
                buttons.Add(Translator.Translate("PictureGallery"));
                // Removal is offered only when there is a picture to remove.
                if (User.NewProfilePictureImageSource != null)
                    buttons.Add(Translator.Translate("RemovePicture"));

                var result = await MessageDialog.ActionSheetAsync(
                    Translator.Translate("ProfilePicture"), Translator.Translate("Cancel"), "", buttons.ToArray()
               );

                // The choice is matched against the same translated labels; cancel or any other
                // text matches none of them and changes nothing.
                if (result != null)
                {
                    byte[] byteArray = null;
                    if (result == Translator.Translate("TakePicture"))
                    {
                        // Uses the front camera; the second argument is passed as false to the
                        // helper.
                        byteArray = await MediaFunctions.TakePhotoAsync(Plugin.Media.Abstractions.CameraDevice.Front, false);
                    }
                    else if (result == Translator.Translate("PictureGallery"))
                    {
                        byteArray = await MediaFunctions.PickPhotoAsync();
                    }
                    else if (result == Translator.Translate("RemovePicture"))
                    {
                        User.NewProfilePictureBytes = null;
                        User.NewProfilePictureImageSource = null;
                    }

                    // A null or empty array, as after removal or a cancelled pick, leaves the
                    // picture unchanged.
                    if (byteArray != null && byteArray.Length > 0)
                    {
                        User.NewProfilePictureBytes = byteArray;
                        // The factory opens a new stream over the same bytes each time it is
                        // called, so the image can be loaded more than once.
                        User.NewProfilePictureImageSource = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(byteArray);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds Days for the chosen month and year and keeps the chosen day only if the new
        /// list contains it. Example: day 31 is cleared when the list for the new month has no 31.
        /// </summary>
        private void RefreshDaysSource()
        {
            try
            {
                if (SelectedMonth != null)
                {
                    var daysSource = JalteTo.Mobile.Core.Helpers.Functions.GetDaysSource(SelectedMonth.ID, SelectedYear);

                    var newDay = default(int?);
                    // Checked against the new list before Days is replaced, so a still-valid day
                    // survives the rebuild.
                    if (SelectedDay != null && daysSource.Contains(SelectedDay.Value))
                        newDay = SelectedDay;

                    Days = new ObservableCollection<int>(daysSource);
                    SelectedDay = newDay;
                }
                else
                {
                    // With no month the list is built for month ID 1 with no year, and any chosen
                    // day is cleared.
                    Days = new ObservableCollection<int>(JalteTo.Mobile.Core.Helpers.Functions.GetDaysSource(1, null));
                    SelectedDay = default;
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The IsBusy guard ignores further taps while the browser is being opened.
        /// </summary>
        private async void OnTermsAndConditionsTapped()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                await Browser.OpenAsync(UriHelper.CombineUri("https://app-portal.example", "termsandconditions.html"), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same guard and browser launch as the terms page, for the privacy policy.
        /// </summary>
        private async void OnPrivacyPolicyTapped()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                await Browser.OpenAsync(UriHelper.CombineUri("https://app-portal.example", "privacypolicy.html"), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region enum
        /// <summary>
        /// The values run 1 to 4 in the order the steps are shown, which SubTitle's "n/4" counter
        /// mirrors.
        /// </summary>
        public enum SignUpStep
        {
            Profile = 1,
            Contact = 2,
            Preferences = 3,
            Allergens = 4
        }
        #endregion
    }
}
