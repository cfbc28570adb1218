// Stand-in hook of Xamarin.Essentials (no such type there): device actions (browser, launcher,
// share sheet, maps) cannot happen on this machine, so each hands a plain text description of what
// would open to the Phone host (stubs/Phone) or a test, which sets Open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneHost
    {
        /// <summary>Receives "browser: URL", "launcher: URL", "share: TEXT", "map: LAT,LON NAME".</summary>
        public static Action<string> Open;

        internal static Task Hand(string description)
        {
            var open = Open ?? throw new InvalidOperationException("No phone host: set Xamarin.Essentials.PhoneHost.Open.");
            open(description);
            return Task.CompletedTask;
        }
    }
}
