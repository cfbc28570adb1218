/*
 * Code-side counterpart to TranslateExtension: looks up a resource key in AppResources for the
 * culture reported by the platform ILocalizeCulture service.
 */
using System;
using System.Reflection;
using System.Resources;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Helpers
{
    public static class Translator
    {
        public const string TranslationResourceId = "JalteTo.Mobile.Core.Resources.AppResources";

        public static string Translate(this string resourceName)
        {
            try
            {
                var resources = new Lazy<ResourceManager>(() => new ResourceManager(TranslationResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
                var ci = DependencyService.Get<ILocalizeCulture>().GetCurrentCultureInfo();
                var translation = resources.Value.GetString(resourceName, ci);
                // A missing key becomes an empty string rather than the _NotProvided marker the
                // XAML extension uses; other failures, such as no ILocalizeCulture registration,
                // are logged and rethrown.
                var result = translation.EmptyIfNull();
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
