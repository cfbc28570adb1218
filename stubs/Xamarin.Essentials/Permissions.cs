// Stands in for Xamarin.Essentials.Permissions and PermissionStatus: this machine has no
// permission prompt, so every permission the app asks for is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Granted = 3
    }

    public static class Permissions
    {
        public abstract class BasePermission { }

        public class Camera : BasePermission { }

        public class StorageRead : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
            => false;
    }
}
