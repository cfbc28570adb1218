/*
 * Issues a four-part one-time code for the email passed in as navigation data, checks what the
 * user typed against IOTPService, and navigates back with the validation result. InitializeAsync
 * stores the email and starts GenerateOTP. Submit joins the four boxes, parses them to an integer
 * and calls Validate_OTP. The four OTP fields are shared by the view bindings, Submit and
 * ClearOTP, which empties them at construction, after each failed check and when the view
 * disappears. IsBusy keeps a second Submit from running while one is still awaiting the service.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class OTPViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// One string per input box. Submit joins them in the order OTP1, OTP2, OTP3, OTP4, not the
        /// order in which the fields are declared.
        /// </summary>
        private string _otp1;
        private string _otp3;
        private string _otp2;
        private string _otp4;
        private string _email;

        /// <summary>
        /// Used both to request a code in GenerateOTP and to check one in Submit.
        /// </summary>
        private readonly IOTPService OTPService;

        #endregion

        #region Properties

        public string OTP1
        {
            get => _otp1;
            set
            {
                _otp1 = value;
                OnPropertyChanged(nameof(OTP1));
            }
        }

        public string OTP2
        {
            get => _otp2;
            set
            {
                _otp2 = value;
                OnPropertyChanged(nameof(OTP2));
            }
        }

        public string OTP3
        {
            get => _otp3;
            set
            {
                _otp3 = value;
                OnPropertyChanged(nameof(OTP3));
            }
        }

        public string OTP4
        {
            get => _otp4;
            set
            {
                _otp4 = value;
                OnPropertyChanged(nameof(OTP4));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;

                OnPropertyChanged(nameof(Email));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Submit is async void, so the command returns before validation finishes.
        /// </summary>
        public ICommand CommandVerify => new Command(()=> Submit());

        #endregion

        public OTPViewModel(INavigationService navigationService, IOTPService otpService) : base(navigationService) {
            try {
                OTPService = otpService;

                ClearOTP();
            }
                catch (Exception ex){
                    ExceptionHandler.LogException(ex);
                    throw ex;
                }
        }

        #region Override Methods

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only string data starts code generation. Any other navigation data leaves Email
                // unchanged and requests no code.
                if(navigationData is string email)
                {
                    Email = email;

                    // GenerateOTP is async void and not awaited, so the base initialisation runs
                    // while the request is in flight. Its failures are handled inside GenerateOTP
                    // rather than by the catch below.
                    GenerateOTP();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // In finally so the base initialisation still runs if storing the email or
                // starting generation throws.
                await base.InitializeAsync(navigationData);
            }
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();

                // Returning to the page later shows empty boxes rather than the last code typed.
                ClearOTP();
            }
                catch (Exception ex) {
                    ExceptionHandler.LogException(ex);
                    throw ex;
                }
        }

        #endregion
        
        public async void Submit()
        {
            if (IsBusy)
                return;
                
            try
            {
                IsBusy = true;

                var validOTP = false;

                // If any box is null or empty, nothing is sent and the boxes keep what was typed.
                if(!string.IsNullOrEmpty(OTP1) && !string.IsNullOrEmpty(OTP2) && !string.IsNullOrEmpty(OTP3) && !string.IsNullOrEmpty(OTP4))
                {
                    // For example, boxes 1, 2, 3, 4 give "1234", which is sent as 1234. Leading
                    // zeros do not survive the parse, so "0123" is sent as 123. Text that is not a
                    // whole number fails TryParse, and the submission ends with no message.
                    var sOTP = OTP1 + OTP2 + OTP3 + OTP4;
                    var OTP = 0;

                    if (int.TryParse(sOTP, out OTP))
                    {
                        try
                        {
                            base.IsLoading = true;

                            var otpResult = await OTPService.Validate_OTP(OTP);

                            // A null result leaves validOTP false, so the boxes are cleared with
                            // no message. Expiry is tested before success, so an expired result
                            // shows only the expiry message.
                            if (otpResult != null)
                            {
                                if (otpResult.IsExpired)
                                    MessageDialog.Show(Translator.Translate("MSG_OTPExpired"), "", "OK");
                                else if (!otpResult.IsSuccessful)                                
                                    MessageDialog.Show(Translator.Translate("MSG_InvalidOTP"), "", "OK");
                                else
                                    validOTP = true;
                            }      

                            if (validOTP)
                            {
                                // Loading is switched off before navigating back, so the indicator
                                // is gone when otpResult reaches the previous page.
                                base.IsLoading = false;
                                await GoBackAsync(otpResult);
                            }
                            else
                                ClearOTP();
                        }
                        catch
                        {
                            // The boxes are emptied before rethrowing, so the outer catch reports
                            // the error with no stale code left in the view.
                            ClearOTP();
                            throw;
                        }
                        finally
                        {
                            // On the success path IsLoading was already turned off before
                            // GoBackAsync. This only resets it on the other paths.
                            if (base.IsLoading)
                                base.IsLoading = false;
                        }
                    }
                }
            }
                catch (Exception ex) {
                    ExceptionHandler.HandleException(ex);
                }
                finally
                {
                    // Released on every path, including the silent exits from the empty-box and
                    // parse checks.
                    IsBusy = false;
                }
        }

        private void ClearOTP()
        {
            try
            {
                OTP1 = string.Empty;
                OTP2 = string.Empty;
                OTP3 = string.Empty;
                OTP4 = string.Empty;
            }
                catch (Exception ex) {
                    ExceptionHandler.HandleException(ex);
                }
        }

        /// <summary>
        /// Requests a code tied to this device, the stored Email and the settings user ID, with
        /// Mobile sent as null. On a null or unsuccessful response the user sees a message, and the
        /// page goes back with null instead of a validation result.
        /// </summary>
        private async void GenerateOTP()
        {
            try
            {
                var otpModel = new OTPModel()
                {
                    DeviceUniqueID = Functions.GetDeviceUniqueId(),
                    Email = Email,
                    UserID = App.SettingsService.UserID,
                    Mobile = null
                };

                var generated = await OTPService.Generate_OTP(otpModel);

                if (generated == null || !generated.IsSuccessful)
                {
                    await MessageDialog.ShowAsync(Translator.Translate("MSG_FailedToGenerateOTP"), "", "OK");
                    await GoBackAsync(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
