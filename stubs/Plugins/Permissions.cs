// Stand-in for Plugin.Permissions (Plugin.Permissions, Plugin.Permissions.Abstractions): CrossPermissions.Current
// answers as a user who allows every request: a permission is Unknown until it is requested, then Granted.

using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only Camera, Photos and Storage exist here; the plugin's Permission enum has many more, such
    /// as Location, Microphone and Contacts.
    /// </summary>
    public enum Permission
    {
        Camera,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new AllowingPermissions();

        private sealed class AllowingPermissions : IPermissions
        {
            private readonly object gate = new object();
            private readonly HashSet<Permission> granted = new HashSet<Permission>();

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                lock (gate)
                    return Task.FromResult(granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Unknown);
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                lock (gate)
                {
                    foreach (var permission in permissions ?? new Permission[0])
                    {
                        granted.Add(permission);
                        results[permission] = PermissionStatus.Granted;
                    }
                }
                return Task.FromResult(results);
            }
        }
    }
}
