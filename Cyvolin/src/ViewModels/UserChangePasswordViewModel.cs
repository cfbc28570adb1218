/*
 * Drives the change-password and forgot-password screen. In normal mode it sends the signed-in
 * user's current, new and confirmation passwords, each hashed with PasswordHashKey. In recovery
 * mode it looks the user up by email and opens the OTP page; only when InitializeAsync later
 * receives a successful OTPResult does Save run again and submit the new password. Validate runs
 * before any network call and shows the first rule that fails. IsBusy guards Save and Cancel
 * against re-entry, and OTPResult is cleared after every Save, so each recovery attempt needs a
 * fresh OTP.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class UserChangePasswordViewModel : JalteTo.Mobile.Core.Base.ViewModelBase
    {
        /// <summary>
        /// Every password is hashed (HMAC) under this key before it is sent or stored. The server's
        /// stored hashes depend on this value, so it must match.
        /// </summary>
        private const string PasswordHashKey = Definitions.PasswordKey;

        private string _currentPassword;

        private string _newPassword;

        private string _confirmPassword;

        private bool _isRecoveryMode;

        private string _otp;

        private string _email;

        private bool _isCurrentPasswordVisible;

        public string Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged("Email"); }
        }

        public string CurrentPassword
        {
            get { return _currentPassword; }
            set { _currentPassword = value; OnPropertyChanged("CurrentPassword"); }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set { _newPassword = value; OnPropertyChanged("NewPassword"); }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { _confirmPassword = value; OnPropertyChanged("ConfirmPassword"); }
        }

        public string OTP
        {
            get { return _otp; }
            set { _otp = value; OnPropertyChanged("OTP"); }
        }

        public bool IsRecoveryMode
        {
            get { return _isRecoveryMode; }
            // Title and IsCurrentPasswordRequired both read IsRecoveryMode, so their change
            // notifications are raised here too.
            set { _isRecoveryMode = value; OnPropertyChanged("IsRecoveryMode"); OnPropertyChanged("Title"); OnPropertyChanged("IsCurrentPasswordRequired"); }
        }

        public string Title
        {
            get
            {
                if (IsRecoveryMode) return Translator.Translate("ForgotPassword");
                else return Translator.Translate("ChangePassword");
            }
        }

        private readonly IOTPService OTPService;
        private readonly IUserService UserService;

        /// <summary>
        /// Set by InitializeAsync when the OTP page returns; Save only submits a recovery change
        /// while this holds a successful result.
        /// </summary>
        public OTPResult OTPResult { get; set; }
        public bool IsCurrentPasswordRequired
        {
            get
            {
                // The current password is not asked for in recovery mode, or when the saved
                // password hash equals the hash of an empty password. The comparison only works
                // because both sides are hashed with the same key.
                if (App.SettingsService.Password == Encryption.GenerateHash("", PasswordHashKey) || IsRecoveryMode)
                    return false;

                return true;
            }
        }

        public ICommand CommandSave => new Command(() => Save());
        public ICommand CommandCancel => new Command(() => Cancel());
        public ICommand CommandValidateEmail => new Command(() => ValidateEmail());

        public UserChangePasswordViewModel(INavigationService navigationService, IOTPService otpService, IUserService userService) : base(navigationService)
        {
            OTPService = otpService;
            UserService = userService;
            IsRecoveryMode = false;
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Returning from the OTP page: fields are not reset here, so Save re-runs with the
                // email and passwords entered before the OTP round trip. A failed OTP only records
                // the result.
                if (navigationData is OTPResult otpResult)
                {
                    OTPResult = otpResult;
                    if (otpResult.IsSuccessful)
                        Save();
                }
                else
                {
                    OTPResult = null;
                    // Reset comes first because ResetFiels sets IsRecoveryMode to false. A bool
                    // payload then switches the mode, and any other payload leaves normal mode.
                    ResetFiels();
                    if (navigationData is bool recoveryMode)
                    {
                        IsRecoveryMode = recoveryMode;
                    }
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private void ResetFiels()
        {
            try
            {
                IsRecoveryMode = false;
                Email = string.Empty;
                CurrentPassword = string.Empty;
                NewPassword = string.Empty;
                ConfirmPassword = string.Empty;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        private async void Save()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // A failed validation has already shown its message; the finally block still
                // clears IsBusy and IsLoading.
                if (!Validate())
                    return;

                IsLoading = true;

                ChangePasswordParameter param = new ChangePasswordParameter();
                param.IsRecoveryMode = IsRecoveryMode;

                if (IsRecoveryMode)
                {
                    // A null lookup ends Save without a message of its own, and the finally block
                    // clears the busy state.
                    var validUser = await UserService.GetUser_ByMail_Async(Email.Trim(), true);
                    if (validUser == null)//if not exist
                        return;
                    
                    // On the first pass in recovery mode this opens the OTP page for the found
                    // user's email and stops. A successful OTPResult arriving through
                    // InitializeAsync calls Save again and passes this check.
                    if (OTPResult == null || !OTPResult.IsSuccessful)
                    {
                        await NavigateToModalAsync<OTPViewModel>(validUser.Email);
                        return;
                    }

                    param.UserID = validUser.UserID;
                    // Recovery mode leaves CurrentPassword unset and sends only the user's ID and
                    // the hashed new and confirmation values.
                    param.NewPassword = Encryption.GenerateHash(NewPassword, PasswordHashKey);
                    param.ConfirmPassword = Encryption.GenerateHash(ConfirmPassword, PasswordHashKey);
                }
                else
                {
                    // Normal mode takes the user from the saved settings and hashes all three
                    // passwords, so no plain password goes into the parameter.
                    param.UserID = App.SettingsService.UserID;
                    param.CurrentPassword = Encryption.GenerateHash(CurrentPassword, PasswordHashKey);
                    param.ConfirmPassword = Encryption.GenerateHash(ConfirmPassword, PasswordHashKey);
                    param.NewPassword = Encryption.GenerateHash(NewPassword, PasswordHashKey);
                }

                var result = await ViewModelLocator.Resolve<IUserService>().ChangePasswordAsync(param);

                if (result != null)
                {
                    if (result.IsSuccessful)
                    {
                        if (IsRecoveryMode)
                        {
                            IsLoading = false;
                            await MessageDialog.ShowAsync(Translator.Translate("PasswordHasBeenChangedLogin"), "", "OK");
                            // Replacing MainPage with a new login page discards the whole
                            // navigation stack, so the user must sign in with the new password.
                            Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new Cyvolin.Views.LoginView());
                        }
                        else
                        {
                            // Stores the new hash, the same value just sent, so later checks such
                            // as IsCurrentPasswordRequired compare against what was submitted.
                            App.SettingsService.Password = param.NewPassword;
                            IsLoading = false;
                            await MessageDialog.ShowAsync(Translator.Translate("PasswordHasBeenChanged"), "", "OK");
                            await GoBackAsync(null);
                        }
                    }
                    else
                    {
                        // The flags are checked in this order, so a response with both a bad
                        // current password and a bad OTP shows only the current-password message.
                        if (!result.IsCurrentPasswordValid)
                            MessageDialog.Show(Translator.Translate("CurrentPasswordInvalid"), "", "OK");
                        else if (!result.IsOTPValid)
                            MessageDialog.Show(Translator.Translate("MSG_InvalidOTP"), "", "OK");
                        else
                            MessageDialog.Show(Translator.Translate("MSG_ErrorOccured"), "", "OK");
                    }
                }
                else
                {
                    MessageDialog.Show(AppResources.MSG_ErrorOccured, "", "OK");
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
                // Cleared on every exit, including the OTP redirect; InitializeAsync sets the OTP
                // page's result again before it calls Save.
                OTPResult = null;
            }
        }

        private async void Cancel()
        {
            if (IsBusy)
                return;

            try
            {
                await GoBackAsync(null);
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

        private bool Validate()
        {
            try
            {
                // Checks run in this order, and the first failure shows its message and returns
                // false. A current password is only required while IsCurrentPasswordRequired
                // holds.
                if (string.IsNullOrEmpty(CurrentPassword) && IsCurrentPasswordRequired)
                {
                    MessageDialog.Show(Translator.Translate("CurrentPassword") + " " + Translator.Translate("IsRequired"), "", "OK");
                    return false;
                }

                // Email.Trim() runs in both modes, so Email must not be null here; ResetFiels sets
                // it to an empty string.
                if (string.IsNullOrEmpty(Email.Trim()) && IsRecoveryMode)
                {
                    MessageDialog.Show(Translator.Translate("Email") + " " + Translator.Translate("IsRequired"), "", "OK");
                    return false;
                }

                if (string.IsNullOrEmpty(NewPassword))
                {
                    MessageDialog.Show(Translator.Translate("NewPassword") + " " + Translator.Translate("IsRequired"), "", "OK");
                    return false;
                }

                if (string.IsNullOrEmpty(ConfirmPassword))
                {
                    MessageDialog.Show(Translator.Translate("ConfirmPassword") + " " + Translator.Translate("IsRequired"), "", "OK");
                    return false;
                }

                // The plain strings are compared before hashing, with an ordinal comparison, so a
                // difference in letter case counts as a mismatch.
                if (NewPassword != ConfirmPassword)
                {
                    MessageDialog.Show(Translator.Translate("MSG_ConfirmPasswordError"), "", "OK");
                    return false;
                }

                PasswordValidityService passwordValidityService = new PasswordValidityService();

                List<string> validationResult = new List<string>();
                // The service reports pass or fail and fills validationResult with its messages,
                // which are all shown together when the password fails.
                var validPassword = passwordValidityService.Validate(NewPassword, ref validationResult);

                if (!validPassword)
                {
                    MessageDialog.Show(validationResult, "", "OK");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void ValidateEmail()
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
