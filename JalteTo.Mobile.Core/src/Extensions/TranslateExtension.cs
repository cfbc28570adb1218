/*
 * XAML markup extension that looks up its Text as a key in the AppResources resource set and
 * returns the localized string.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteTo.Mobile.Core.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public const string TranslationResourceId = "JalteTo.Mobile.Core.Resources.AppResources";
        public string Text { get; set; }
        readonly CultureInfo ci = null;

        /// <summary>
        /// Shared by every instance and created on first lookup.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(TranslationResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public TranslateExtension()
        {
            #region Set the Culture of app for iOS and Android
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS" || Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                // On other platforms ci stays null, and ResourceManager.GetString then uses the
                // current UI culture.
                ci = DependencyService.Get<ILocalizeCulture>().GetCurrentCultureInfo();
            }
            #endregion
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, ci);

            // A missing key shows up in the UI as the key plus _NotProvided, so Save becomes
            // Save_NotProvided instead of an empty label.
            if (translation == null)
            {
                translation = Text + "_NotProvided";
            }
            return translation;
        }
    }
}
