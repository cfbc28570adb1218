// Stands in for ZXing.Net.Mobile.Forms (package ZXing.Net.Mobile.Forms, not served): the camera
// scanner view, its overlay and its options. There is no camera on this machine: what the camera
// sees comes from the Phone host (stubs/Phone, its `scan TEXT` command) or a test through
// ZXingScannerView.Scan(text), which hands a ZXing.Result (served ZXing.Net) to the view that is
// scanning, as the camera's decoder would.
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
        public bool? TryHarder { get; set; }
        /// <summary>The formats looked for; empty or null: any.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>The view whose camera is on (the phone has one camera).</summary>
        static ZXingScannerView scanning;

        /// <summary>
        /// The camera sees a QR code holding text: the view that is scanning and analysing gets the
        /// result. False when no camera is on or its options do not look for QR codes.
        /// </summary>
        public static bool Scan(string text)
        {
            var view = scanning;
            if (view == null || !view.IsAnalyzing) return false;
            var formats = view.Options?.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(BarcodeFormat.QR_CODE)) return false;
            var result = new Result(text, Encoding.UTF8.GetBytes(text), new ResultPoint[0], BarcodeFormat.QR_CODE);
            view.OnScanResult?.Invoke(result);
            return true;
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        bool isScanning;
        /// <summary>Camera on: the view takes what the camera sees (and analyses it, unless IsAnalyzing is off).</summary>
        public bool IsScanning
        {
            get => isScanning;
            set
            {
                isScanning = value;
                if (value) { scanning = this; IsAnalyzing = true; }
                else if (scanning == this) scanning = null;
            }
        }

        public bool IsAnalyzing { get; set; }

        /// <summary>This machine's camera has no torch.</summary>
        public bool HasTorch => false;

        public bool IsTorchOn { get; set; }

        /// <summary>Nothing to focus: the text is seen sharp.</summary>
        public void AutoFocus()
        {
        }
    }

    /// <summary>The frame drawn over the camera: a line of text on top and a flash button.</summary>
    public class ZXingDefaultOverlay : Grid
    {
        readonly Label top = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Button flash = new Button { Text = "Flash", IsVisible = false };

        public event EventHandler FlashButtonClicked;

        public ZXingDefaultOverlay()
        {
            flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flash, e);
            Children.Add(new StackLayout { Children = { top, flash } });
        }

        public string TopText
        {
            get => top.Text;
            set => top.Text = value;
        }

        public bool ShowFlashButton
        {
            get => flash.IsVisible;
            set => flash.IsVisible = value;
        }
    }
}
