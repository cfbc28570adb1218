/*
 * Handles the result of a QR scan by sending the decoded text to UserPointService.Scan_QR, showing
 * a translated outcome message and going back to the previous page. IsScanning and IsAnalyzing are
 * switched on when the view appears and off when it disappears. OnScanned returns true only for a
 * valid scan, which goes back with the earned points; other outcomes return false.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

using Cyvolin.Models;

using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;


using Cyvolin.Services;

namespace Cyvolin.ViewModels
{
    public class ScanQrCodeViewModel : ViewModelBase
    {
        private readonly IUserPointService UserPointService;
        public ScanQrCodeViewModel(INavigationService navigationService, IUserPointService userPointService)
            : base(navigationService)
        {
            UserPointService = userPointService;
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                IsScanning = true;
                IsAnalyzing = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();
                IsScanning = false;
                IsAnalyzing = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private bool _isScanning;
        public bool IsScanning
        {
            get { return _isScanning; }
            set { _isScanning = value; OnPropertyChanged(); }
        }

        private bool _isAnalyzing;
        public bool IsAnalyzing
        {
            get { return _isAnalyzing; }
            set { _isAnalyzing = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A null Scan_QR result shows a generic error and stays on the page. An invalid result
        /// goes back with null.
        /// </summary>
        public async Task<bool> OnScanned(Result result)
        {
            try
            {
                UserPointScanResult qrScanResult = await UserPointService.Scan_QR(result.Text);
                if (qrScanResult != null)
                {
                    if (qrScanResult.IsValid)
                    {
                        // N0 formats the points with group separators and no decimals, for example
                        // 1500 becomes "1,500" under an English culture. A null Points value
                        // throws and lands in the catch.
                        await MessageDialog.ShowAsync(Translator.Translate("QrPointsEarned").Replace("{0}", qrScanResult.Points.Value.ToString("N0")), Translator.Translate("Congratulations_"), "OK");
                        await GoBackAsync(qrScanResult.Points);
                        return true;
                    }
                    else
                    {
                        string message = string.Empty;
                        // The first failing check in this order picks the message, so an invalid
                        // scan that was also already earned reports only the invalid scan.
                        if (!qrScanResult.IsValidScan) message = Translator.Translate("QrInvalidScan");
                        else if (qrScanResult.IsAlreadyEarned) message = Translator.Translate("QrAlreadyEarned");
                        else if (!qrScanResult.IsValidDateFrom) message = Translator.Translate("QrInvalidDateFrom");
                        else if (!qrScanResult.IsValidDateTo) message = Translator.Translate("QrInvalidDateTo");
                        else if (qrScanResult.IsError) message = Translator.Translate("QrError");
                        // When none of the checks applies, the message stays empty and no dialog
                        // is shown.
                        if (message.Length > 0)
                        {
                            await MessageDialog.ShowAsync(message, Translator.Translate("Invalid"), "OK");
                        }
                        // Leaves the page with no points whether or not a message was shown.
                        await GoBackAsync(null);
                    }
                }
                else
                {
                    // This path does not go back, so the user stays on the scanner page.
                    await MessageDialog.ShowAsync(Translator.Translate("QrError"), Translator.Translate("Invalid"), "OK");
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // Any exception counts as an unsuccessful scan.
                return false;
            }
        }
    }
}
