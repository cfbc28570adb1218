/*
 * Wraps a signature pad and an image in a bindable view that either takes a signature or shows
 * one, and exports the drawn strokes. The IsInputMode property switches between the two modes:
 * each change clears the pad and shows the image only outside input mode. GetImageStream renders
 * the strokes to PNG, and GetImageByteArray and GetImageSource build on that stream, returning
 * null when it is null. Changing the mode clears the pad, so any export must come before the
 * switch.
 */
#nullable disable
using JalteTo.Mobile.Core.Helpers;
using SignaturePad.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace JalteTo.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSignaturePad : ContentView
    {
        #region PROPERTIES

        // ASSIGN SIGN STRING
        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(nameof(PromptText), typeof(string), typeof(CustomSignaturePad), string.Empty, BindingMode.TwoWay);
        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }

        // ASSIGN CAPTION
        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(CustomSignaturePad), string.Empty, BindingMode.TwoWay);
        public string CaptionText
        {
            get { return (string)GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        // ASSIGN CLEAR
        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(nameof(ClearText), typeof(string), typeof(CustomSignaturePad), string.Empty, BindingMode.TwoWay);
        public string ClearText
        {
            get { return (string)GetValue(ClearTextProperty); }
            set { SetValue(ClearTextProperty, value); }
        }

        // CONTROL INPUT MODE
        public static readonly BindableProperty IsInputModeProperty = BindableProperty.Create(nameof(IsInputMode), typeof(bool), typeof(CustomSignaturePad), false, BindingMode.TwoWay, null, OnIsInputModeChanged);
        /// <summary>
        /// Defaults to false, but the constructor sets it to true, so the change handler runs once
        /// on creation and the image starts hidden.
        /// </summary>
        public bool IsInputMode
        {
            get { return (bool)GetValue(IsInputModeProperty); }
            set { SetValue(IsInputModeProperty, value); }
        }
        /// <summary>
        /// Runs only when the value actually changes, since that is when bindable property change
        /// callbacks fire.
        /// </summary>
        private static void OnIsInputModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CustomSignaturePad c = (CustomSignaturePad)bindable;
            if (c != null)
            {
                // Every mode switch discards any strokes drawn so far, in either direction.
                c.Clear();
                bool v = false;
                // A bool boxes to "True" or "False", which TryParse accepts; for example,
                // IsInputMode = false makes the image visible, and true hides it.
                if (bool.TryParse(newValue.ToString(), out v))
                    c.image.IsVisible = !v;
            }
        }

        // ASSIGN SIGN IMAGE
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomSignaturePad), null, BindingMode.TwoWay);
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        #endregion

        public CustomSignaturePad()
        {
            // Must come first, because padView and image are created here and the IsInputMode
            // assignment below fires the handler that uses both.
            InitializeComponent();

            ClearText = "Clear";
            IsInputMode = true;
            // Gives the control a starting height of 120 units, which the caller can override
            // after construction.
            HeightRequest = 120;
        }

        // CLEAR SIGNATURE
        public void Clear()
        {
            try
            {
                // Removes every stroke from the pad; any exception is rethrown to the caller.
                padView.Clear();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // GET SIGNATURE STREAM
        public async Task<System.IO.Stream> GetImageStream()
        {
            try
            {
                // SETTINGS
                ImageConstructionSettings settings = new ImageConstructionSettings()
                {
                    StrokeColor = Color.FromRgb(25, 25, 25),
                    BackgroundColor = Color.White,
                    DesiredSizeOrScale = SizeOrScale.Scale(2)
                };

                // Renders the strokes as PNG in a near-black colour on white at twice the pad's
                // scale; the stream may be null, which both helpers below check.
                System.IO.Stream image = await padView.GetImageStreamAsync(SignatureImageFormat.Png, settings);
                return image;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        // GET SIGNATURE BYTE ARRAY
        public async Task<byte[]> GetImageByteArray()
        {
            try
            {
                // Reuses GetImageStream so the bytes carry the same PNG settings.
                System.IO.Stream stream = await GetImageStream();
                if (stream != null)
                {
                    // The stream is passed to Functions.ConvertToByteArray and its result is
                    // returned unchanged.
                    byte[] bytes = Functions.ConvertToByteArray(stream);
                    return bytes;
                }

                // A null stream gives null rather than an empty array, so callers must check for
                // it.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        // GET SIGNATURE IMAGE SOURCE
        public async Task<ImageSource> GetImageSource()
        {
            try
            {
                // Awaits the same PNG export as the other getters, so the preview matches the
                // saved bytes.
                System.IO.Stream stream = await GetImageStream();

                if (stream != null)
                {
                    // The picture is read once, and the factory hands each load a new stream over
                    // it, so the source loads again, e.g. after the view re-renders.
                    byte[] bytes = Functions.ConvertToByteArray(stream);
                    ImageSource source = ImageSource.FromStream(() => new System.IO.MemoryStream(bytes));
                    return source;
                }

                // With no stream there is no source, and the caller gets null to bind or skip.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
