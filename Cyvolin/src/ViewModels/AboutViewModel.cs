/*
 * Backs the About screen. It exposes the app version and the current theme name as read-only bound
 * properties, and commands that open web pages, toggle the theme, share store links or move to the
 * contact or sign-up screens. Most handlers share the base IsBusy flag: each returns at once if
 * the flag is already set, keeps it set while the awaited work runs, and clears it in finally so a
 * failure still re-enables the screen. Exceptions go to ExceptionHandler.HandleException rather
 * than escaping the async void handlers. The theme toggle is the only handler that raises a change
 * notification.
 */
using JalteTo.Mobile.Core.Base;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Xamarin.Essentials;
using JalteTo.Mobile.Core.Helpers;
using Acr.UserDialogs;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// AboutViewModel class
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        #region Commands
        /// <summary>
        /// Each read of a command property builds a new Command around its handler. The handlers
        /// are async void, so Execute returns before their awaited work finishes.
        /// </summary>
        public ICommand CommandFAQ => new Command(() => OnFAQTapped());
        public ICommand CommandContactUs => new Command(() => OnContactUsTapped());
        public ICommand CommandChangeThem => new Command(() => OnChangeThemTapped());
        public ICommand CommandPrivacyPolicy => new Command(() => OnPrivacyPolicyTapped());
        public ICommand CommandTermsAndConditions => new Command(() => OnTermsAndConditionsTapped());
        public ICommand CommandShareApp => new Command(() => OnShareAppTapped());
        public ICommand CommandRateCyvolin => new Command(() => OnRateCyvolin());
        #endregion
        #region Properties
        /// <summary>
        /// Display App Version.
        /// </summary>
        public string DisplayAppVersion
        {
            get
            {
                // Read from the platform on every get; nothing in this class raises a change
                // notification for it.
                return AppInfo.VersionString;
            }
        }

        /// <summary>
        /// Display Theme.
        /// </summary>
        public string DisplayTheme
        {
            get
            {
                // Computed from the stored flag on each get, so the view only shows a new label
                // after OnChangeThemTapped raises PropertyChanged for it. For example, IsDarkTheme
                // true yields the translation of "Dark".
                return App.SettingsService.IsDarkTheme ? Translator.Translate("Dark") : Translator.Translate("Light");
            }
        }
        #endregion

        #region Methods
        public AboutViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// Guest users cannot open the contact form. They are asked whether to create an account
        /// instead, and only a Yes answer leads to sign-up.
        /// </summary>
        private async void OnContactUsTapped()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                if (App.SettingsService.IsGuestUser)
                {

                    // The empty string is the dialog title; the result is true only when the Yes
                    // button is picked.
                    bool confirmCreateAccount = await MessageDialog.ConfirmAsync(JalteTo.Mobile.Core.Helpers.Translator.Translate("GuestAccountFeatureNotAvailable"), "", JalteTo.Mobile.Core.Helpers.Translator.Translate("Yes"), JalteTo.Mobile.Core.Helpers.Translator.Translate("No"));
                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        // The analytics event is tracked only after the sign-up navigation
                        // completes, and is skipped if that navigation throws.
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                }
                else
                {
                    await NavigateToAsync<ContactUsViewModel>();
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
        /// Has no IsBusy guard because nothing is awaited. The order matters: the flag is flipped
        /// first so LoadTheme applies the new value, and then the view is told to re-read
        /// DisplayTheme.
        /// </summary>
        private void OnChangeThemTapped()
        {
            try
            {
                App.SettingsService.IsDarkTheme = !App.SettingsService.IsDarkTheme;
                App.SettingsService.LoadTheme();
                OnPropertyChanged(nameof(DisplayTheme));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnPrivacyPolicyTapped()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // The page name is joined to the base address by CombineUri; the terms and FAQ
                // handlers below use the same pattern with their own page names.
                string url = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri("https://service-live.example", "privacypolicy.html");
                // IsBusy stays set until the browser call returns, which blocks the other guarded
                // About actions in the meantime.
                await Browser.OpenAsync(url);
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

        private async void OnTermsAndConditionsTapped()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                string url = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri("https://service-live.example", "termsandconditions.html");
                await Browser.OpenAsync(url);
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
        private async void OnFAQTapped()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                string url = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri("https://service-live.example", "faq.html");
                await Browser.OpenAsync(url);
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

        private async void OnShareAppTapped()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                string androidLink = "https://play.google.com/store/apps/details?id=com.example.app";
                string iosLink = "https://apps.apple.com/us/app/example-app/id1000000000";

                // The share text is the translated message, a blank line, and then one labelled
                // line per store link. For example: ShareAppText, NewLine, NewLine, "Android: …",
                // NewLine, "iOS: …".
                var textToShare = Translator.Translate("ShareAppText") + Environment.NewLine +
                    Environment.NewLine +
                    $"Android: {androidLink}" + Environment.NewLine +
                    $"iOS: {iosLink}";

                // Opens the platform share sheet with this plain text as its only content.
                await Share.RequestAsync(textToShare);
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

        private async void OnRateCyvolin()
        {

            try
            {
                IsBusy = true;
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
        #endregion
    }
}
