// Stand-in for Plugin.Permissions' Android PermissionsImplementation: answers like CrossPermissions.Current (every
// request granted) and takes the activity's permission results, which settle nothing here (no request waits on Android).

using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            CrossPermissions.Current.CheckPermissionStatusAsync(permission);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            CrossPermissions.Current.RequestPermissionsAsync(permissions);

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
