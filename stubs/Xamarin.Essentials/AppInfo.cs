// Stands in for Xamarin.Essentials.AppInfo: the app's version as the phone reports it
// (settable by the Phone host; else the entry assembly's version).
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static string versionString;

        public static string VersionString
        {
            get => versionString ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
            set => versionString = value;
        }
    }
}
