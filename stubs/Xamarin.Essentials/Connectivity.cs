// Stands in for Xamarin.Essentials.Connectivity and NetworkAccess: this machine reaches its API,
// so access is Internet unless the Phone host or a test sets otherwise.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
