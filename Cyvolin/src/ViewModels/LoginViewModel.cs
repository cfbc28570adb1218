/*
 * Drives the sign-in page: email sign-in, guest entry, password recovery, sign-up navigation and
 * sign-in through Facebook, Google or Apple. Email sign-in checks the two ValidatableObject fields
 * and writes the trimmed email and a hash of the password into App.SettingsService. It then awaits
 * IUserSessionService.LoginAsync and swaps Application.Current.MainPage for the app shell when
 * IsLoggedIn comes back true. Social sign-in gets a profile from SocialAccountService: Facebook
 * and Google deliver it through an event, Apple through the awaited result. ProcessSocialUser then
 * matches the profile to an account by social ID and then by email, and links, signs up or logs in
 * as the case requires. Each sign-in, sign-up, guest and recovery action returns early while
 * IsBusy is set.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using System;
using JalteTo.Mobile.Core.Validations;
using Enumerations = Cyvolin.Enumerations;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Helpers;
using System.Windows.Input;
using JalteTo.Mobile.Core.Extensions;
using System.Threading.Tasks;
using Cyvolin.Services;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Views;
using JalteTo.Mobile.Core.Resources;
using Plugin.GoogleClient.Shared;

namespace Cyvolin.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        #region Private Variables

        /// <summary>
        /// Each field carries one not-null-or-empty rule, which AddValidations attaches in the
        /// constructor; the instances are created first because the rules are added to these exact
        /// objects.
        /// </summary>
        private ValidatableObject<string> _userName;
        private ValidatableObject<string> _password;
        private bool _isMock;

        private readonly IUserSessionService _userSessionService;
        private readonly IUserService _userService;

        #endregion

        #region Public Properties

        public ValidatableObject<string> UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }
        public ValidatableObject<string> Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public bool IsMock
        {
            get => _isMock;
            set
            {
                _isMock = value;
                OnPropertyChanged("IsMock");
            }
        }

        /// <summary>
        /// Only the email command reaches SignInAsync directly; the social commands reach it later
        /// with their own login type, after ProcessSocialUser has stored the account.
        /// </summary>
        public ICommand CommandSignIn => new Command(async () => await SignInAsync(Enumerations.SystemLoginType.Email));
        public ICommand CommandForgotPassword => new Command(async () => await ForgotPasswordAsync());
        public ICommand CommandSignUp => new Command(async () => await SignUpAsync());
		public ICommand CommandContinueAsGuest => new Command(async () => await ContinueAsGuestAsync());
        /// <summary>
        /// These let each field be validated on its own, without a sign-in attempt.
        /// </summary>
        public ICommand ValidateUserNameCommand => new Command(() => ValidateUserName());
        public ICommand ValidatePasswordCommand => new Command(() => ValidatePassword());
        /// <summary>
        /// These three call async void methods, so the command returns at once and each method
        /// handles its own exceptions.
        /// </summary>
        public ICommand CommandLoginFacebook => new Command(() => LoginFacebookAsync());
        public ICommand CommandLoginGoogle => new Command(() => LoginGoogleAsync());
        public ICommand CommandLoginApple => new Command(() => LoginAppleAsync());

        public string LogoSource
        {
            get
            {
                // The logo file is chosen from the theme flag each time the property is read.
                if (App.SettingsService.IsDarkTheme)
                    return "logo_darktheme.png";
                else
                    return "logo_lightheme.png";
            }
        }
        public string AppVersion => Functions.GetApplicationVersion();
        #endregion

        /// <summary>
        /// One SocialAccountService serves this view model; its profile events are subscribed only
        /// around a Facebook or Google login and removed again when the profile arrives.
        /// </summary>
        private SocialAccountService SocialAccountService = new SocialAccountService();

        #region Contructor
        /// <summary>
        /// The services are kept for the sign-in and social lookup paths; an exception while adding
        /// validations is handled here rather than thrown to the caller.
        /// </summary>
        public LoginViewModel(INavigationService navigationService, IUserSessionService userSessionService, IUserService userService)
            : base(navigationService)
        {
            try
            {
                _userSessionService = userSessionService;
                _userService = userService;

                _userName = new ValidatableObject<string>();
                _password = new ValidatableObject<string>();

                AddValidations();

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        #endregion

        #region Overrides

        public override Task InitializeAsync(object navigationData)
        {
            try
            {

                return base.InitializeAsync(navigationData);

            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by email sign-in and the social flows. Only the Email type validates input and
        /// writes credentials here; for Facebook, Google or Apple the caller has already put the
        /// user and password into App.SettingsService, so this method goes straight to LoginAsync.
        /// </summary>
        async Task SignInAsync(Enumerations.SystemLoginType type)
        {

            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                if (type == Enumerations.SystemLoginType.Email)
                {
                    bool isValid = Validate();

                    // Invalid input returns through finally, which still clears IsLoading.
                    if (!isValid)
                        return;

                    // Only the hash, made with Definitions.PasswordKey, goes into settings, and
                    // the email is trimmed; both are written before LoginAsync is awaited.
                    string hashedPassword = Encryption.GenerateHash(Password.Value, Definitions.PasswordKey);
                    App.SettingsService.Email = UserName.Value.Trim();
                    App.SettingsService.Password = hashedPassword;

                }
              

                await _userSessionService.LoginAsync(type);

                // A failed login leaves the login page in place; anything LoginAsync throws goes
                // to ExceptionHandler.
                if (App.SettingsService.IsLoggedIn)
                {
                    // Cleanup of AppShellViewModel runs before the new shell page is built, and
                    // cleanup of this view model runs only after MainPage no longer shows the
                    // login page.
                    ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
                    Application.Current.MainPage = new AppShellView();
                    ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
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

        async Task ForgotPasswordAsync()
        {
            if (IsBusy)
                return;

            try
            {
                // This path is guarded with IsBusy rather than IsLoading, so further taps are
                // ignored until the modal navigation returns.
                IsBusy = true;

                // The flag goes to the password screen as navigation data so that it opens in
                // recovery mode.
                bool isRecoveryMode = true;

				await NavigateToModalAsync<UserChangePasswordViewModel>(isRecoveryMode);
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

        async Task SignUpAsync()
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                await NavigateToAsync<SignUpViewModel>();

                // The analytics event is sent only after navigation to sign-up completes without
                // throwing.
                Functions.Analytics_TrackEvent("SignUp_1_Profile");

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

		async Task ContinueAsGuestAsync()
		{
			if (IsBusy)
				return;

			try
			{
				IsLoading = true;
                // The awaited task is already complete, so the guest setup below continues in the
                // same call.
                await Task.FromResult(true);

                // IsLoggedIn is set and the guest user stored before the shell page is created.
                App.SettingsService.IsLoggedIn = true;
                App.SettingsService.SetGuestUser();
                ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
                Application.Current.MainPage = new AppShellView();

                ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                ViewModelLocator.Cleanup(typeof(SignUpViewModel), true);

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

        bool Validate()
        {
            try
            {
                // Both validators run before the results are combined, so each field shows its own
                // message even when the first fails; a short-circuiting && in one expression would
                // skip the password check.
                bool isValidUsername = ValidateUserName();
                bool isValidPassword = ValidatePassword();
                return isValidUsername && isValidPassword;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        bool ValidateUserName()
        {
            try
            {
                return _userName.Validate();
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        bool ValidatePassword()
        {
            try
            {
                return _password.Validate();
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        void AddValidations()
        {
            try
            {
                // Each message joins two resource strings with a space, e.g. Username + " " +
                // IsRequired.
                _userName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = JalteTo.Mobile.Core.Resources.AppResources.Username + " " + JalteTo.Mobile.Core.Resources.AppResources.IsRequired });
                _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = JalteTo.Mobile.Core.Resources.AppResources.Password + " " + JalteTo.Mobile.Core.Resources.AppResources.IsRequired });
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// On iOS a dialog is shown in place of the login. Elsewhere the handler is removed and
        /// then added, so repeated taps never leave more than one subscription. A Completed
        /// response keeps IsLoading on because the profile arrives later through
        /// OnFacebookProfileReceived, whose finally clears it; a null response or any other status
        /// clears it here.
        /// </summary>
        private async void LoginFacebookAsync()
        {
            if (IsBusy)
                return;

            try
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    await MessageDialog.ShowAsync("This feature is not yet available on iOS", "", "OK");
                    return;
                }


                IsLoading = true;

                SocialAccountService.OnFacebookProfileReceived -= SocialAccountService_OnFacebookProfileReceived;
                SocialAccountService.OnFacebookProfileReceived += SocialAccountService_OnFacebookProfileReceived;

                Plugin.FacebookClient.FacebookResponse<string> response = await SocialAccountService.LoginFacebook();

                if (response != null && response.Status == Plugin.FacebookClient.FacebookActionStatus.Completed)
                {
                }
                else
                {
                    IsLoading = false;
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                IsLoading = false;
            }
        }

        /// <summary>
        /// The handler unsubscribes itself first, so one login leads to one ProcessSocialUser call.
        /// ProcessSocialUser is async void and is not awaited, so this finally clears IsLoading
        /// while the account lookup may still be running.
        /// </summary>
        private void SocialAccountService_OnFacebookProfileReceived(object sender, FacebookProfile e)
        {
            try
            {
                SocialAccountService.OnFacebookProfileReceived -= SocialAccountService_OnFacebookProfileReceived;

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
        /// Follows the Facebook pattern without the iOS check: on Completed, IsLoading stays on
        /// until the profile event is handled; otherwise it is cleared and the method ends.
        /// </summary>
        private async void LoginGoogleAsync()
        {
            if (IsBusy)
                return;

            try
            {

                IsLoading = true;

                SocialAccountService.OnGoogleProfileReceived -= SocialAccountService_OnGoogleProfileReceived;
                SocialAccountService.OnGoogleProfileReceived += SocialAccountService_OnGoogleProfileReceived;

                Plugin.GoogleClient.GoogleResponse<Plugin.GoogleClient.Shared.GoogleUser> response = await SocialAccountService.LoginGoogleAsync();

                if (response != null && response.Status == Plugin.GoogleClient.GoogleActionStatus.Completed)
                {

                }
                else
                {
                    IsLoading = false;
                    return;
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                IsLoading = false;
            }

        }

        /// <summary>
        /// Unlike the Facebook handler, this one clears IsLoading only when an exception is thrown;
        /// on success it stays set until ProcessSocialUser reaches its finally.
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
                ExceptionHandler.HandleException(ex);
                IsLoading = false;
            }
        }

        /// <summary>
        /// The Apple account comes straight back from the awaited call; null clears IsLoading and
        /// stops, otherwise ProcessSocialUser starts without being awaited.
        /// </summary>
        private async void LoginAppleAsync()
        {
            if (IsBusy)
                return;

            try
            {

                IsLoading = true;

                AppleAccount appleAccount = await SocialAccountService.LoginAppleAsync();
                if (appleAccount == null)
                {
                    IsLoading = false;
                    return;
                }

                ProcessSocialUser(null, null, appleAccount);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                IsLoading = false;
            }
        }

        /// <summary>
        /// One profile is expected to be non-null, and the first non-null one in the order
        /// Facebook, Google, Apple decides the provider. The account is looked up by provider ID
        /// first and then by email. With neither a match nor an email, nothing more happens and the
        /// finally clears IsLoading.
        /// </summary>
        private async void ProcessSocialUser(FacebookProfile facebook, GoogleUser google, AppleAccount apple)
        {
            try
            {

                string email = "";
                User userFound = null;

                if (facebook != null)
                {
                    email = facebook.Email;
                    userFound = await _userService.GetUser_ByFacebookId_Async(facebook.Id, false);
                }
                else if (google != null)
                {
                    email = google.Email;
                    userFound = await _userService.GetUser_ByGoogleId_Async(google.Id, false);
                }
                else if (apple != null)
                {
                    email = apple.Email;
                    userFound = await _userService.GetUser_ByAppleId_Async(apple.UserId, false);
                }


                if (userFound == null)
                {
                    // The email match is tried only when the provider supplied an email.
                    if (string.IsNullOrEmpty(email) == false)
                    {
                        User userFoundEmail = await _userService.GetUser_ByMail_Async(email, false);
                        if (userFoundEmail == null)
                        {
                            //User with Email NOT exists
                            //Then Sign Up

                            if (facebook != null)
                                await NavigateToAsync<SignUpViewModel>(facebook);
                            else if (google != null)
                                await NavigateToAsync<SignUpViewModel>(google);
                            else if (apple != null)
                            {
                                // Apple creates the account at once through SignUp_Apple, while
                                // Facebook and Google open the sign-up page with their profile as
                                // navigation data.
                                await SignUp_Apple(apple);
                            }
                        }
                        else
                        {
                            //User with Email Found
                            //Add Social ID In Cyvolin
                            if (facebook != null)
                                userFoundEmail.FacebookId = facebook.Id;
                            else if (google != null)
                                userFoundEmail.GoogleId = google.Id;
                            else if (apple != null)
                                userFoundEmail.AppleId = apple.UserId;

                            userFoundEmail.UserProducProfileMapping = null;

                            User updatedUser = await _userService.UpdateUserAsync(userFoundEmail);
                            // On success the updated user becomes userFound and flows into the
                            // login block below. A duplicate email or mobile shows a message and
                            // stops; any other failure, or a null result, ends silently.
                            if (updatedUser != null)
                            {
                                if (updatedUser.Result_IsSuccess)
                                    userFound = updatedUser;
                                else
                                {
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
                        }
                    }
                }

                if (userFound != null)
                {
                    // The found user is stored and Username and Password are blanked, then
                    // GetMyPassword fetches this account's password; a null answer ends the flow
                    // before any login.
                    App.SettingsService.SetUser(userFound);

                    App.SettingsService.Username = "";
                    App.SettingsService.Password = "";

                    string password = await _userService.GetMyPassword();
                    if (password == null)
                        return;

                    App.SettingsService.Password = password;

                    // IsLoading is cleared before SignInAsync, which sets it again for its own
                    // work and clears it in its finally.
                    IsLoading = false;

                    // Email is only the initial value: userFound can be non-null only when a
                    // profile was given, so one of the three branches always replaces it. The
                    // social type makes SignInAsync skip validation and credential writing.
                    Enumerations.SystemLoginType type = Enumerations.SystemLoginType.Email;
                    if (facebook != null) type = Enumerations.SystemLoginType.Facebook;
                    else if (google != null) type = Enumerations.SystemLoginType.Google;
                    else if (apple != null) type = Enumerations.SystemLoginType.Apple;

                    await SignInAsync(type);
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
        /// Creates an account from the Apple profile through ISignUpService, then logs it in as
        /// ProcessSocialUser does: fetch by Apple ID, store the user, fetch the password, then call
        /// LoginAsync with the Apple type. The outer try covers the internet check, and the inner
        /// one brackets the sign-up with IsLoading.
        /// </summary>
        private async Task SignUp_Apple(AppleAccount apple)
        {
            try
            {
                // Without a connection the method returns before IsLoading is set.
                if (await Functions.IsInternetAvailableAsync(true) == false) return;

                try
                {
                    IsLoading = true;

                    Functions.Analytics_TrackEvent("SignUp_6_Finalizing");

                    UserSignUp userSignUp = new UserSignUp();

                    userSignUp.SetAppleProfile(apple);

                    // A null Password from the Apple profile is hashed as the empty string.
                    userSignUp.PasswordEncrypted = Encryption.GenerateHash(userSignUp.Password ?? "", Definitions.PasswordKey);

                    ISignUpService signUpService = ViewModelLocator.Resolve<ISignUpService>();
                    UserSignUp signUpResult = await signUpService.SignUpAsync(userSignUp);
                    if (signUpResult != null)
                    {
                        if (signUpResult.Result_IsSuccess)
                        {
                            Functions.Analytics_TrackEvent("SignUp_7_Finalized");

                            // This lookup uses the AppleId from the sign-up result and passes
                            // true, where ProcessSocialUser passes false.
                            User newUser = await _userService.GetUser_ByAppleId_Async(signUpResult.AppleId, true);
                            if (newUser != null)
                            {
                                App.SettingsService.SetUser(newUser);

                                App.SettingsService.Username = "";
                                App.SettingsService.Password = "";

                                string password = await _userService.GetMyPassword();
                                if (password != null)
                                {
                                    App.SettingsService.Password = password;

                                    await _userSessionService.LoginAsync(Enumerations.SystemLoginType.Apple);

                                    if (App.SettingsService.IsLoggedIn)
                                    {
                                        ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
                                        Application.Current.MainPage = new AppShellView();

                                        ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                                        ViewModelLocator.Cleanup(typeof(SignUpViewModel), true);

                                        // Returning here skips the fallback below, which runs
                                        // whenever the account was created but a later login step
                                        // failed.
                                        return;
                                    }
                                }
                            }

                            // Reached when the new user, its password or the login could not be
                            // obtained; the app then goes back to a fresh login page inside a
                            // NavigationPage.
                            MessageDialog.Show(Translator.Translate("MSG_AccountCreatedButCouldNotLogin"), "", "OK");

                            Application.Current.MainPage = new NavigationPage(new LoginView());

                            ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                            ViewModelLocator.Cleanup(typeof(SignUpViewModel), true);

                        }
                        else
                        {
                            // Any other failure result shows nothing.
                            if (signUpResult.Result_IsEmailDuplicate)
                            {
                                MessageDialog.Show(Translator.Translate("EmailAlreadyExists"), "", "OK");
                            }
                            else if (signUpResult.Result_IsMobileDuplicate)
                            {
                                MessageDialog.Show(Translator.Translate("MobileAlreadyExists"), "", "OK");
                            }
                        }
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
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }
}
