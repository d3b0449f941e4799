// Stand-in for the Plugin.Permissions plugin (CrossPermissions), called members only.
// Every permission is Granted, unless the environment variable TORVANIA_PERMISSIONS is
// "denied" (read at each call, case ignored); then every check and request gives Denied.
// Nothing is printed.
using System;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly IPermissions current = new PermissionsImplementation();

        public static IPermissions Current => current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public const string PermissionsVariable = "TORVANIA_PERMISSIONS";

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            return Task.FromResult(CurrentStatus());
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            // No prompt is shown and the permission type is ignored: a request gives the same
            // status as a check, whereas the plugin asks the user and returns the answer.
            return Task.FromResult(CurrentStatus());
        }

        static PermissionStatus CurrentStatus()
        {
            string setting = Environment.GetEnvironmentVariable(PermissionsVariable);
            if (string.Equals(setting?.Trim(), "denied", StringComparison.OrdinalIgnoreCase))
                return PermissionStatus.Denied;
            return PermissionStatus.Granted;
        }
    }

    public abstract class BasePermission
    {
    }

    public class CameraPermission : BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }
}

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}
