// Stands in for Xamarin.Essentials.Browser, Launcher, Share and Map: each hands what would open to
// the Phone host (PhoneHost.Open) as plain text.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => PhoneHost.Hand("browser: " + new Uri(uri).OriginalString);
    }

    public static class Launcher
    {
        // The host opens any absolute URI it is handed.
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));

        public static Task OpenAsync(string uri) => PhoneHost.Hand("launcher: " + new Uri(uri).OriginalString);
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => PhoneHost.Hand("share: " + text);
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
            => PhoneHost.Hand(string.Format(CultureInfo.InvariantCulture, "map: {0},{1} {2}", latitude, longitude, options?.Name).TrimEnd());
    }
}
