/*
 * Hosts a full-screen QR code scanner with a default overlay and torch toggle, and passes decoded
 * results to the view model. The constructor stacks the scanner and overlay in a grid. OnAppearing
 * attaches the result handler and starts scanning plus a three-second autofocus timer, and
 * OnDisappearing stops scanning, which lets that timer end. Each result is handled on the main
 * thread, where the view model's IsBusy flag lets only one OnScanned call run at a time. A
 * successful scan stops the scanner, and a failed one resumes analysis.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQrCodeView : ContentPageBase
    {
        /// <summary>
        /// Zxing_OnScanResult relies on the binding context being a ScanQrCodeViewModel, since this
        /// cast gives null otherwise.
        /// </summary>
        private ScanQrCodeViewModel ViewModel
        {
            get
            {
                return BindingContext as ScanQrCodeViewModel;
            }
        }

        private ZXingScannerView zxing;
        private ZXingDefaultOverlay overlay;

        public ScanQrCodeView()
        {
            try
            {
                InitializeComponent();

                // Limits decoding to QR codes; TryHarder spends more time per frame for better
                // detection, and AutoRotate lets codes be read at other orientations.
                var options = new MobileBarcodeScanningOptions
                {
                    AutoRotate = true,
                    TryHarder = true,
                    PossibleFormats = new List<ZXing.BarcodeFormat>
                    {
                        ZXing.BarcodeFormat.QR_CODE
                    }
                };

                zxing = new ZXingScannerView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                zxing.Options = options;

                // The flash button is shown only when the device reports a torch, so the toggle
                // handler below can only be reached on such devices.
                overlay = new ZXingDefaultOverlay
                {
                    TopText = Translator.Translate("ScanQrCodeToEarnPoints"),
                    ShowFlashButton = zxing.HasTorch
                };

                overlay.FlashButtonClicked += (sender, e) =>
                {
                    zxing.IsTorchOn = !zxing.IsTorchOn;
                };

                // Both children share the grid's single cell, and the overlay is added last so it
                // draws on top of the camera view.
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        zxing,
                        overlay
                    }
                };

                Content = grid;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void Zxing_OnScanResult(ZXing.Result result)
        {
            try
            {
                if (!ViewModel.IsBusy)
                {
                    // The busy flag is only set once this delegate runs on the main thread, so
                    // results that arrive before then can still queue extra handlers: each checks
                    // it again there. IsAnalyzing is turned off first to stop further decoding
                    // while OnScanned awaits.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (ViewModel.IsBusy)
                            return;
                        ViewModel.IsBusy = true;
                        try
                        {
                            zxing.IsAnalyzing = false;

                            // A true result ends scanning for this appearance of the page; false
                            // turns analysis back on so another code can be tried.
                            var success = await ViewModel.OnScanned(result);
                            if (success)
                                zxing.IsScanning = false;
                            else
                                zxing.IsAnalyzing = true;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            // Clearing the flag in finally means an exception from OnScanned does
                            // not leave the page ignoring all later results.
                            ViewModel.IsBusy = false;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Removing before adding keeps a single subscription when the page appears more
                // than once.
                zxing.OnScanResult -= Zxing_OnScanResult;
                zxing.OnScanResult += Zxing_OnScanResult;

                zxing.IsScanning = true;

                // Every three seconds the timer refocuses the camera while scanning is on; once
                // IsScanning is false, returning false ends the timer.
                TimeSpan period = new TimeSpan(0, 0, 0, 3, 0);
                Device.StartTimer(period, () =>
                {
                    if (zxing.IsScanning)
                    {
                        zxing.AutoFocus();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Turning scanning off here also makes the autofocus timer stop at its next tick.
                zxing.IsScanning = false;
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
