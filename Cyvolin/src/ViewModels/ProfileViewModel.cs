/*
 * Backs a profile-editing screen: it loads the signed-in user's record through IUserService into
 * User, lets the page change it, and sends it back with UpdateUserAsync. Edits arrive in two ways.
 * Commands bound to the view change User directly, and modal screens hand their results back to
 * InitializeAsync. Either way, HasProfileChanged is set. Save checks required fields, and when the
 * email differs from OldEmail it first opens a one-time code screen and saves only after a
 * successful result comes back through InitializeAsync. Facebook, Google and Apple links go
 * through SocialAccountService, whose results feed ProcessSocialUser. Most handlers use IsBusy to
 * ignore taps while one is running and IsLoading to show progress.
 */
using Cyvolin.Models;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Services;
using JalteTo.Mobile.Core.Services;
using JalteTo.Mobile.Core.Helpers;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;
using JalteTo.Mobile.Core.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// Holds the profile being edited in User and tracks unsaved edits in HasProfileChanged;
    /// nothing reaches the server until Save succeeds.
    /// </summary>
    public class ProfileViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Supplies the profile fetch, the update and the lookups by social id or email that
        /// ProcessSocialUser uses to detect accounts owned by someone else.
        /// </summary>
        readonly IUserService UserService;
        /// <summary>
        /// Set from the constructor and never read in this class; the one-time code flow runs
        /// through OTPViewModel navigation instead.
        /// </summary>
        readonly IOTPService OTPService;

        /// <summary>
        /// Stays null from construction until GetUserProfile's fetch completes, because that fetch
        /// is not awaited by the constructor.
        /// </summary>
        User _user;
        /// <summary>
        /// Replacing the whole User raises the change notification so bindings pick up the new
        /// object; assignments to properties of the current User do not pass through this setter.
        /// </summary>
        public User User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                OnPropertyChanged("User");
            }
        }

        /// <summary>
        /// Each of these getters builds a new Command on every read, with no CanExecute, so
        /// re-entry is blocked only by the IsBusy checks inside the handlers.
        /// </summary>
        public ICommand CommandSave => new Command(() => Save());
        public ICommand CommandCancel => new Command(() => Cancel());
        public ICommand CommandChangePassword => new Command(() => ChangePassword());
        /// <summary>
        /// Only raises the unsaved-changes flag; it is for edits that reach User without going
        /// through any handler in this class.
        /// </summary>
        public ICommand CommandProfileChanged => new Command(() => HasProfileChanged = true);
        public ICommand CommandProfilePictureTapped => new Command(() => OnProfilePictureTapped());
        public ICommand CommandPreferencesTapped => new Command(() => OnPreferencesTapped());
        public ICommand CommandAllergensTapped => new Command(() => OnAllergensTapped());
        public ICommand CommandGenderTapped => new Command(() => OnGenderTapped());
        public ICommand CommandAllowNotificationsTapped => new Command(() => OnAllowNotificationsTapped());
        /// <summary>
        /// Opens the date picker modal; the chosen date comes back as a DatePickerResult in
        /// InitializeAsync.
        /// </summary>
        public ICommand CommandDateOfBirthTapped
        {
            get
            {
                return new Command(() => OnDateOfBirthTapped());
            }
        }
        /// <summary>
        /// The three social commands each either link the provider when its id on User is empty or
        /// offer to unlink it when set.
        /// </summary>
        public ICommand CommandFacebookTapped
        {
            get
            {
                return new Command(() => OnFacebookTapped());
            }
        }
        public ICommand CommandGoogleTapped
        {
            get
            {
                return new Command(() => OnGoogleTapped());
            }
        }
        public ICommand CommandAppleTapped
        {
            get
            {
                return new Command(() => OnAppleTapped());
            }
        }
        public ICommand CommandDeleteMyAccountTapped
        {
            get
            {
                return new Command(() => OnDeleteMyAccountTapped());
            }
        }
        public ICommand CommandNotificationPreferencesTapped
        {
            get
            {
                return new Command(() => OnNotificationPreferencesTapped());
            }
        }

        /// <summary>
        /// True from the first edit until SetUser runs, which happens after a load, a cancel or a
        /// successful save.
        /// </summary>
        bool _hasProfileChanged;
        /// <summary>
        /// Read by GoBackAsync to block leaving and by InitializeAsync to decide whether a null
        /// return may reload the profile.
        /// </summary>
        public bool HasProfileChanged
        {
            get
            {
                return _hasProfileChanged;
            }
            set
            {
                _hasProfileChanged = value;
                OnPropertyChanged("HasProfileChanged");
            }
        }

        /// <summary>
        /// Set together with HasProfileChanged only when a preference or allergen mapping is added
        /// or its IsActive flag flips; nothing here resets it.
        /// </summary>
        public bool HasPreferencesAndAllergensChanged { get; set; }
        /// <summary>
        /// The email as last loaded or saved; Save compares User.Email against it to decide whether
        /// a one-time code is required first.
        /// </summary>
        public string OldEmail { get; set; }
        /// <summary>
        /// The last one-time code result handed to InitializeAsync; any other navigation data
        /// clears it, and so does the end of every Save.
        /// </summary>
        public OTPResult OTPResult { get; set; }

        /// <summary>
        /// Instance owned by this view model; the Facebook and Google handlers attach to its events
        /// for one login attempt at a time.
        /// </summary>
        SocialAccountService SocialAccountService = new SocialAccountService();

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Starts the profile load but does not wait for it, so User is still null when
        /// construction returns.
        /// </summary>
        public ProfileViewModel(INavigationService navigationService, IUserService userService, IOTPService otpService) : base(navigationService)
        {
            try
            {
                HasProfileChanged = false;

                UserService = userService;
                OTPService = otpService;

                GetUserProfile();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// While there are unsaved changes this returns without navigating, so the user stays until
        /// Save or Cancel resets HasProfileChanged through SetUser.
        /// </summary>
        public async override Task GoBackAsync(object parameter = null)
        {
            try
            {
                if (!HasProfileChanged)
                    await base.GoBackAsync(parameter);
            }
            catch (Exception ex)
            {
                // Logs, then passes the exception on to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Receives results from the modal screens this page opens: a picture, preference or
        /// allergen mappings, a one-time code result, a date, or notification choices. Apart from a
        /// picture, which is always staged, each one changes User only when it differs from the
        /// current value.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Opened (or returned to with nothing) without unsaved changes: shows the signed-in
                // user's profile as the server has it now; the view model outlives a sign-out.
                if (navigationData == null && !HasProfileChanged)
                    GetUserProfile();

                // A picture taken elsewhere is staged as new bytes and an image source; ImageURL
                // and RemoveProfilePicture are left as they are.
                if (navigationData is SnapAndSend snapAndSend)
                {
                    User.NewProfilePictureBytes = snapAndSend.PictureBytes;
                    User.NewProfilePictureImageSource = snapAndSend.ImageSource;
                    HasProfileChanged = true;
                }

                // Merges the returned mappings into the current ones by ProductProfileID. For
                // example, current {1 active, 2 inactive} and returned {2 active, 3 active} gives
                // {1 active, 2 active, 3 active}: mapping 2 is swapped in place, 3 is appended, 1
                // is kept, and both change flags are set. If every returned mapping matches an
                // existing one with the same IsActive, no flag changes.
                if (navigationData is IEnumerable<UserProductProfileMapping> returnedData)
                {
                    // Works on a copy, treating a null list as empty, so User's list is replaced
                    // only once the merge is done.
                    List<UserProductProfileMapping> existingPreferenceMapping = User.UserProducProfileMapping?.ToList() ?? new List<UserProductProfileMapping>();
                    foreach (UserProductProfileMapping preferenceMapping in returnedData)
                    {
                        // Only the first mapping with that ProductProfileID is considered.
                        UserProductProfileMapping existingMapping = existingPreferenceMapping.Where(x => x.ProductProfileID == preferenceMapping.ProductProfileID).FirstOrDefault();
                        if (existingMapping != null)
                        {
                            if (existingMapping.IsActive != preferenceMapping.IsActive)
                            {
                                // Removing and inserting at the same index keeps the list order
                                // that the allergen and preference screens receive.
                                int index = existingPreferenceMapping.IndexOf(existingMapping);
                                existingPreferenceMapping.RemoveAt(index);
                                existingPreferenceMapping.Insert(index, preferenceMapping);

                                HasProfileChanged = true;
                                HasPreferencesAndAllergensChanged = true;
                            }
                        }
                        else
                        {
                            existingPreferenceMapping.Add(preferenceMapping);
                            HasProfileChanged = true;
                            HasPreferencesAndAllergensChanged = true;
                        }
                    }
                    // Assigned even when nothing differed, so User always ends up holding a fresh
                    // list object after this branch.
                    User.UserProducProfileMapping = existingPreferenceMapping;
                }

                // Any navigation data other than a code result, including null, clears OTPResult,
                // so a success is only used by the Save it starts here.
                if (navigationData is OTPResult otpResult)
                {
                    OTPResult = otpResult;
                    // Save re-runs validation and compares OldEmail again. OldEmail is refreshed
                    // only by SetUser, on loading the profile or after a successful update.
                    if (otpResult.IsSuccessful)
                        Save();
                }
                else
                    OTPResult = null;

                if (navigationData is DatePickerResult dateResult)
                {
                    // Picking the same date again is not counted as a change.
                    if (dateResult.Date != User.DateOfBirth)
                    {
                        User.DateOfBirth = dateResult.Date;
                        HasProfileChanged = true;
                    }
                }

                if (navigationData is ProfileNotificationPreferencesViewModelParameter preferences)
                {
                    bool changes = false;

                    // The six flags are compared one by one; a difference in any of them copies
                    // all six from the returned values.
                    if ((preferences.IsAgreeNotifications != User.IsAgreeNotifications) ||
                        (preferences.IsAgreeNotifications_BeautyTips != User.IsAgreeNotifications_BeautyTips) ||
                        (preferences.IsAgreeNotifications_Events != User.IsAgreeNotifications_Events) ||
                        (preferences.IsAgreeNotifications_FeaturedProducts != User.IsAgreeNotifications_FeaturedProducts) ||
                        (preferences.IsAgreeNotifications_Promos != User.IsAgreeNotifications_Promos) ||
                        (preferences.IsAgreeNotifications_Recipes != User.IsAgreeNotifications_Recipes))
                    {
                        changes = true;
                    }

                    if (changes)
                    {
                        User.IsAgreeNotifications = preferences.IsAgreeNotifications;
                        User.IsAgreeNotifications_BeautyTips = preferences.IsAgreeNotifications_BeautyTips;
                        User.IsAgreeNotifications_Events = preferences.IsAgreeNotifications_Events;
                        User.IsAgreeNotifications_FeaturedProducts = preferences.IsAgreeNotifications_FeaturedProducts;
                        User.IsAgreeNotifications_Promos = preferences.IsAgreeNotifications_Promos;
                        User.IsAgreeNotifications_Recipes = preferences.IsAgreeNotifications_Recipes;
                        HasProfileChanged = true;
                    }
                }

                // Every branch above falls through to here, so the base class sees the same
                // navigation data whichever case matched.
                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                // Logs and rethrows to the navigation caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Fire-and-forget reload: the caller continues at once, errors are handled here, and
        /// IsLoading is cleared whether or not the fetch succeeds.
        /// </summary>
        async void GetUserProfile()
        {
            try
            {
                IsLoading = true;

                // The user id comes from the app-wide settings, not from navigation data.
                User user = await UserService.GetUserAsync(App.SettingsService.UserID);

                SetUser(user);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Single place where a loaded or saved user becomes the edited one, so it also resets the
        /// unsaved-changes flag.
        /// </summary>
        void SetUser(User user)
        {
            try
            {
                // A missing user or a UserID of 0 or less gives an empty User and leaves OldEmail
                // as it was.
                if (user != null && user.UserID > 0)
                {
                    User = user;
                    OldEmail = user.Email;
                }
                else
                    User = new User();

                // Reset even on the empty-User path, so a failed load leaves nothing flagged as
                // unsaved.
                HasProfileChanged = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Saves in up to two rounds when the email changed. Example: OldEmail "a@x", User.Email
        /// "b@x", no OTPResult: validation passes, the code screen opens for "b@x", nothing is
        /// saved, and the finally clears OTPResult. When a successful result returns through
        /// InitializeAsync, Save runs again, finds OTPResult successful, and updates. An unchanged
        /// email skips the code screen entirely.
        /// </summary>
        async void Save()
        {
            // A second tap while a save is running is ignored rather than queued.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // When any required field is missing, the user sees every missing-field message at
                // once and nothing else happens.
                if (ValidationRules())
                {
                    bool isValidForSave = true;

                    if (OldEmail != User.Email)
                    {
                        try
                        {
                            // Read before any await in this method, so a result that
                            // InitializeAsync sets just before calling Save is the one seen here.
                            if (OTPResult == null || !OTPResult.IsSuccessful)
                            {
                                await this.NavigateToModalAsync<OTPViewModel>(User.Email);
                                isValidForSave = false;
                            }
                            else
                                isValidForSave = true;
                        }
                        catch
                        {
                            isValidForSave = false;
                        }
                    }

                    if (isValidForSave)
                    {
                        IsLoading = true;

                        #region Update User

                        // The server's answer carries its own result flags; null is treated as a
                        // general error.
                        User updatedUser = await UserService.UpdateUserAsync(User);

                        if (updatedUser != null)
                        {
                            if (updatedUser.Result_IsSuccess)
                            {
                                // On success the settings copy of the user is replaced first, then
                                // SetUser refreshes User, OldEmail and the change flag.
                                App.SettingsService.SetUser(updatedUser);
                                SetUser(updatedUser);
                            }
                            else
                            {
                                // The duplicate checks show their message without awaiting, and
                                // the finally then clears IsBusy; User keeps its edits so the user
                                // can correct them.
                                if (updatedUser.Result_IsEmailDuplicate)
                                {
                                    MessageDialog.Show(Translator.Translate("EmailAlreadyExists"), "", "OK");
                                }
                                else if (updatedUser.Result_IsMobileDuplicate)
                                {
                                    MessageDialog.Show(Translator.Translate("MobileAlreadyExists"), "", "OK");
                                }
                            }
                        }
                        else
                        {
                            // The spinner is cleared before the error dialog is awaited so the two
                            // are not shown together.
                            IsLoading = false;
                            await MessageDialog.ShowAsync(Translator.Translate("Error"), "", "OK");
                        }

                        #endregion Update User
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Runs after every path, including the code-screen round, so each Save starts with
                // no stale OTPResult.
                IsLoading = false;
                OTPResult = null;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Discards edits by fetching the profile again; SetUser then resets HasProfileChanged when
        /// the data arrives.
        /// </summary>
        void Cancel()
        {
            try
            {
                GetUserProfile();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the change-password modal with recovery mode off.
        /// </summary>
        async void ChangePassword()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                bool isRecoveryMode = false;
                await this.NavigateToModalAsync<UserChangePasswordViewModel>(isRecoveryMode);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows camera, gallery and, when a picture exists, removal options. The chosen label is
        /// compared with the translated texts. A null result, Cancel, or a photo action that yields
        /// no bytes leaves User unchanged.
        /// </summary>
        async void OnProfilePictureTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                List<string> buttons = new List<string>()
                {
                    Translator.Translate("TakePicture"),
                    Translator.Translate("PictureGallery")
                };

                if (!string.IsNullOrEmpty(User.ImageURL)) //Add the 'Remove picture' button to the list if there is a picture already
                    buttons.Add(Translator.Translate("RemovePicture"));

                string result = await MessageDialog.ActionSheetAsync(Translator.Translate("UpdateProfilePicture"), Translator.Translate("Cancel"), "", buttons.ToArray());
                if (result != null)
                {
                    byte[] byteArray = null;
                    if (result == Translator.Translate("TakePicture"))
                    {
                        byteArray = await MediaFunctions.TakePhotoAsync(Plugin.Media.Abstractions.CameraDevice.Front);
                    }
                    else if (result == Translator.Translate("PictureGallery"))
                    {
                        byteArray = await MediaFunctions.PickPhotoAsync();
                    }
                    else if (result == Translator.Translate("RemovePicture"))
                    {
                        // Removal clears both the staged picture and ImageURL and sets
                        // RemoveProfilePicture so the save can tell a removal from no change.
                        User.NewProfilePictureBytes = null;
                        User.NewProfilePictureImageSource = null;
                        User.ImageURL = null;
                        User.RemoveProfilePicture = true;
                        HasProfileChanged = true;
                    }

                    // Null or zero-length arrays are ignored, so backing out of the camera or
                    // gallery changes nothing.
                    if (byteArray != null && byteArray.Length > 0)
                    {
                        User.NewProfilePictureBytes = byteArray;
                        // The factory wraps the same byte array in a new MemoryStream each time
                        // the image is loaded, so repeated reads of the image source each get a
                        // stream at its start.
                        User.NewProfilePictureImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(byteArray));
                        // A new picture overrides an earlier Remove choice made in the same
                        // editing session.
                        User.RemoveProfilePicture = false;
                        HasProfileChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the user's current allergen mappings when there are any, otherwise the allergen
        /// type, so the modal can start from scratch. Its result returns to InitializeAsync for the
        /// merge.
        /// </summary>
        async void OnAllergensTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (User.UserProducProfileMapping != null)
                {
                    List<UserProductProfileMapping> existingAllergens = User.UserProducProfileMapping.Where(x => x.SystemProductProfileTypeID == (int)Enumerations.SystemProductProfileType.Allergen).ToList();
                    if (existingAllergens.Count > 0)
                    {
                        await this.NavigateToModalAsync<ProfilePreferencesAllergensViewModel>(existingAllergens);
                        // Returning here still runs the finally, so IsBusy is cleared on both
                        // paths.
                        return;
                    }
                }

                await this.NavigateToModalAsync<ProfilePreferencesAllergensViewModel>(Enumerations.SystemProductProfileType.Allergen);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as allergens, filtered to the preference type.
        /// </summary>
        async void OnPreferencesTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (User.UserProducProfileMapping != null)
                {
                    List<UserProductProfileMapping> existingPreferences = User.UserProducProfileMapping.Where(x => x.SystemProductProfileTypeID == (int)Enumerations.SystemProductProfileType.Preference).ToList();
                    if (existingPreferences.Count > 0)
                    {
                        await this.NavigateToModalAsync<ProfilePreferencesAllergensViewModel>(existingPreferences);
                        return;
                    }
                }

                await this.NavigateToModalAsync<ProfilePreferencesAllergensViewModel>(Enumerations.SystemProductProfileType.Preference);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The labels are translated once and reused for both the sheet and the comparison, so the
        /// result matches them exactly.
        /// </summary>
        async void OnGenderTapped()
        {
            if (IsBusy)
                return;

            try
            {
                string title = Translator.Translate("SelectGender");
                string cancel = Translator.Translate("Cancel");
                string male = Translator.Translate("Gender_Male");
                string female = Translator.Translate("Gender_Female");
                string other = Translator.Translate("Gender_Other");

                IsBusy = true;

                string result = await MessageDialog.ActionSheetAsync(title, cancel, "", male, female, other);
                // Dismissing the sheet or choosing Cancel changes nothing; picking any gender,
                // even the current one, marks the profile changed.
                if (result != null && result != cancel)
                {
                    HasProfileChanged = true;
                    if (result == male) User.SystemGenderID = (int)Enumerations.SystemGender.Male;
                    else if (result == female) User.SystemGenderID = (int)Enumerations.SystemGender.Female;
                    else if (result == other) User.SystemGenderID = (int)Enumerations.SystemGender.Other;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Collects a message for each missing field and shows them together in one dialog. Gender
        /// 0 counts as missing, and names or emails made only of spaces count as empty.
        /// </summary>
        bool ValidationRules()
        {
            try
            {
                List<string> messages = new List<string>();

                if (User.SystemGenderID == 0)
                    messages.Add(Translator.Translate("Gender") + " " + Translator.Translate("IsRequired"));

                if (string.IsNullOrEmpty(User.FirstName.Trim()))
                    messages.Add(Translator.Translate("Firstname") + " " + Translator.Translate("IsRequired"));

                if (string.IsNullOrEmpty(User.LastName.Trim()))
                    messages.Add(Translator.Translate("Lastname") + " " + Translator.Translate("IsRequired"));

                if (string.IsNullOrEmpty(User.Nickname.Trim()))
                    messages.Add(Translator.Translate("Nickname") + " " + Translator.Translate("IsRequired"));

                if (User.DateOfBirth == null)
                    messages.Add(Translator.Translate("DateOfBirth") + " " + Translator.Translate("IsRequired"));

                if (string.IsNullOrEmpty(User.Email.Trim()))
                    messages.Add(Translator.Translate("Email") + " " + Translator.Translate("IsRequired"));

                if (messages.Count > 0)
                {
                    MessageDialog.Show(messages, "", "OK");
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                // Logs and rethrows; Save's catch then handles it and its finally still clears
                // IsBusy.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Flips only the master notification flag; the five topic flags are left as they are.
        /// </summary>
        void OnAllowNotificationsTapped()
        {
            try
            {
                HasProfileChanged = true;
                User.IsAgreeNotifications = !User.IsAgreeNotifications;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The current date of birth is passed so the picker opens on it.
        /// </summary>
        async void OnDateOfBirthTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await this.NavigateToModalAsync<DatePickerViewModel>(User.DateOfBirth);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnFacebookTapped()
        {
            if (IsBusy)
                return;

            try
            {
                // On iOS, Facebook linking and unlinking both stop at this message.
                if (Device.RuntimePlatform == "iOS")
                {
                    await MessageDialog.ShowAsync("This feature is not yet available on iOS", "", "OK");
                    return;
                }

                if (string.IsNullOrEmpty(User.FacebookId))
                {
                    // Detaching before attaching keeps exactly one subscription even after earlier
                    // attempts that never raised the event.
                    SocialAccountService.OnFacebookProfileReceived -= SocialAccountService_OnFacebookProfileReceived;
                    SocialAccountService.OnFacebookProfileReceived += SocialAccountService_OnFacebookProfileReceived;

                    try
                    {
                        IsLoading = true;
                        // When login completes, IsLoading stays on until the profile event handler
                        // runs; other outcomes clear it here.
                        FacebookResponse<string> result = await SocialAccountService.LoginFacebook();
                        if (result == null || result.Status != FacebookActionStatus.Completed)
                            IsLoading = false;
                    }
                    catch (Exception ex)
                    {
                        IsLoading = false;
                        throw ex;
                    }
                }
                else
                {
                    try
                    {
                        IsBusy = true;

                        // Unlinking is refused when Facebook is the only linked provider and the
                        // stored password equals the hash of an empty password. The same rule
                        // guards Google and Apple with the other two ids.
                        if (string.IsNullOrEmpty(User.GoogleId) && string.IsNullOrEmpty(User.AppleId) && App.SettingsService.Password == Encryption.GenerateHash("", Definitions.PasswordKey))
                        {
                            MessageDialog.Show(Translator.Translate("SocialAccountDisconnectPasswordRequired"), "", "OK");
                            return;
                        }

                        // The translated message has a {0} placeholder that is replaced with the
                        // provider name.
                        string message = Translator.Translate("MSG_DisconnectSocial").Replace("{0}", Translator.Translate("Facebook"));
                        bool confirm = await MessageDialog.ConfirmAsync(message, "", Translator.Translate("Yes"), Translator.Translate("Cancel"));
                        if (confirm)
                        {
                            // The Facebook session is logged out right away, but the cleared id
                            // reaches the server only on the next Save.
                            SocialAccountService.LogoutFacebook();
                            User.FacebookId = "";
                            HasProfileChanged = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Detaches itself first so each login attempt is handled once, then passes the Facebook
        /// profile on for the ownership checks.
        /// </summary>
        private void SocialAccountService_OnFacebookProfileReceived(object sender, Models.FacebookProfile e)
        {
            try
            {
                SocialAccountService.OnFacebookProfileReceived -= SocialAccountService_OnFacebookProfileReceived;
                // ProcessSocialUser is not awaited, so it also clears IsLoading in its own finally
                // when its lookups end.
                ProcessSocialUser(e, null, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same link and unlink flow as Facebook, using the Google login and profile event, without
        /// the iOS restriction.
        /// </summary>
        async void OnGoogleTapped()
        {
            if (IsBusy)
                return;

            try
            {
                if (string.IsNullOrEmpty(User.GoogleId))
                {
                    try
                    {
                        IsLoading = true;

                        SocialAccountService.OnGoogleProfileReceived -= SocialAccountService_OnGoogleProfileReceived;
                        SocialAccountService.OnGoogleProfileReceived += SocialAccountService_OnGoogleProfileReceived;

                        IsLoading = true;
                        GoogleResponse<Plugin.GoogleClient.Shared.GoogleUser> result = await SocialAccountService.LoginGoogleAsync();

                        // When login completes, IsLoading stays on until the Google profile event
                        // handler passes the user on.
                        if (result == null || result.Status != GoogleActionStatus.Completed)
                            IsLoading = false;
                    }
                    catch (Exception ex)
                    {
                        IsLoading = false;
                        throw ex;
                    }
                }
                else
                {
                    try
                    {
                        IsBusy = true;

                        if (string.IsNullOrEmpty(User.FacebookId) && string.IsNullOrEmpty(User.AppleId) && App.SettingsService.Password == Encryption.GenerateHash("", Definitions.PasswordKey))
                        {
                            MessageDialog.Show(Translator.Translate("SocialAccountDisconnectPasswordRequired"), "", "OK");
                            return;
                        }

                        string message = Translator.Translate("MSG_DisconnectSocial").Replace("{0}", Translator.Translate("Google"));
                        bool confirm = await MessageDialog.ConfirmAsync(message, "", Translator.Translate("Yes"), Translator.Translate("Cancel"));
                        if (confirm)
                        {
                            // The Google session is logged out right away; the cleared id is
                            // stored only on the next Save.
                            SocialAccountService.LogoutGoogle();
                            User.GoogleId = "";
                            HasProfileChanged = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the Facebook handler, this logs and rethrows to whatever raised the event, and
        /// leaves IsLoading to ProcessSocialUser.
        /// </summary>
        private void SocialAccountService_OnGoogleProfileReceived(object sender, GoogleUser e)
        {
            try
            {
                SocialAccountService.OnGoogleProfileReceived -= SocialAccountService_OnGoogleProfileReceived;
                ProcessSocialUser(null, e, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Apple login returns its account directly instead of through an event, so the result is
        /// processed as soon as it arrives.
        /// </summary>
        async void OnAppleTapped()
        {
            if (IsBusy)
                return;

            try
            {
                if (string.IsNullOrEmpty(User.AppleId))
                {
                    try
                    {
                        IsLoading = true;
                        AppleAccount appleAccount = await SocialAccountService.LoginAppleAsync();
                        // A null account is treated as a cancelled or failed login and only clears
                        // the spinner.
                        if (appleAccount == null)
                            IsLoading = false;
                        else
                            ProcessSocialUser(null, null, appleAccount);
                    }
                    catch (Exception ex)
                    {
                        IsLoading = false;
                        throw ex;
                    }
                }
                else
                {
                    try
                    {
                        IsBusy = true;

                        if (string.IsNullOrEmpty(User.FacebookId) && string.IsNullOrEmpty(User.GoogleId) && App.SettingsService.Password == Encryption.GenerateHash("", Definitions.PasswordKey))
                        {
                            MessageDialog.Show(Translator.Translate("SocialAccountDisconnectPasswordRequired"), "", "OK");
                            return;
                        }

                        string message = Translator.Translate("MSG_DisconnectSocial").Replace("{0}", Translator.Translate("Apple"));
                        bool confirm = await MessageDialog.ConfirmAsync(message, "", Translator.Translate("Yes"), Translator.Translate("Cancel"));
                        if (confirm)
                        {
                            // Only the id on User is cleared; no Apple logout is called, and the
                            // change reaches the server on the next Save.
                            User.AppleId = "";
                            HasProfileChanged = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Expects exactly one provider argument. First it looks up who owns that provider id:
        /// another user blocks the link, the current user means it is already linked and nothing
        /// changes. If nobody owns it, the provider email must be free or belong to this user; then
        /// the id is stored on User and the profile is flagged changed.
        /// </summary>
        async void ProcessSocialUser(Models.FacebookProfile facebook, Plugin.GoogleClient.Shared.GoogleUser google, AppleAccount apple)
        {
            try
            {
                string email = "";
                User userFound = null;

                if (facebook != null)
                {
                    email = facebook.Email;
                    userFound = await UserService.GetUser_ByFacebookId_Async(facebook.Id, false);
                }
                else if (google != null)
                {
                    email = google.Email;
                    userFound = await UserService.GetUser_ByGoogleId_Async(google.Id, false);
                }
                else if (apple != null)
                {
                    email = apple.Email;
                    userFound = await UserService.GetUser_ByAppleId_Async(apple.UserId, false);
                }

                if (userFound != null)
                {
                    // Ownership is compared by UserGUID, not by email or UserID.
                    if (userFound.UserGUID != User.UserGUID)
                    {
                        MessageDialog.Show(Translator.Translate("SocialAccountAlreadyAssigned"), "", "OK");
                        return;
                    }
                }
                else
                {
                    // An empty provider email skips the email check, so the link depends only on
                    // the provider id lookup.
                    if (!string.IsNullOrEmpty(email))
                    {
                        User userFoundEmail = await UserService.GetUser_ByMail_Async(email, false);
                        if (userFoundEmail != null)
                        {
                            if (userFoundEmail.UserGUID != User.UserGUID)
                            {
                                MessageDialog.Show(Translator.Translate("EmailAlreadyExists"), "", "OK");
                                return;
                            }
                        }
                    }

                    // Only the id for the provider that was passed is set; saving it is left to
                    // Save.
                    if (facebook != null) User.FacebookId = facebook.Id;
                    else if (google != null) User.GoogleId = google.Id;
                    else if (apple != null) User.AppleId = apple.UserId;

                    HasProfileChanged = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the account removal request screen as a normal page, not a modal; failures are
        /// logged and rethrown.
        /// </summary>
        async void OnDeleteMyAccountTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await this.NavigateToAsync<AccountRemovalRequestViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends a copy of the six notification flags to the preferences screen. It comes back to
        /// InitializeAsync as the same parameter type, where any difference is copied onto User.
        /// </summary>
        async void OnNotificationPreferencesTapped()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                ProfileNotificationPreferencesViewModelParameter param = new ProfileNotificationPreferencesViewModelParameter()
                {
                    IsAgreeNotifications = User.IsAgreeNotifications,
                    IsAgreeNotifications_Recipes = User.IsAgreeNotifications_Recipes,
                    IsAgreeNotifications_Events = User.IsAgreeNotifications_Events,
                    IsAgreeNotifications_FeaturedProducts = User.IsAgreeNotifications_FeaturedProducts,
                    IsAgreeNotifications_Promos = User.IsAgreeNotifications_Promos,
                    IsAgreeNotifications_BeautyTips = User.IsAgreeNotifications_BeautyTips
                };

                await this.NavigateToAsync<ProfileNotificationPreferencesViewModel>(param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion Methods
    }
}
