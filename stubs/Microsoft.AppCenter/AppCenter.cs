// Stands in for the Microsoft.AppCenter packages (App Center, Analytics, Crashes; not served by NuGet).
// There is no App Center service here: events and errors are written to System.Diagnostics.Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Starts nothing: the secret names a cloud app, which has no meaning here.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }

        internal static void Write(string kind, string text, IDictionary<string, string> properties)
        {
            var props = properties == null ? "" : string.Join(", ", properties.Select(x => x.Key + "=" + x.Value));
            Trace.WriteLine($"[AppCenter {kind}] {text} {props}".TrimEnd());
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Write("event", name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Write("error", exception?.GetType().FullName + ": " + exception?.Message, properties);
        }
    }
}
