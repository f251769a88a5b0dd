// Stands in for Plugin.Permissions: every permission is granted unless the device's
// DeniedPermissions names it (then it stays denied, however often it is requested).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    class PermissionsImplementation : IPermissions
    {
        static PermissionStatus Status(Permission permission) =>
            Bravatec.Stubs.Device.DeniedPermissions.Contains(permission.ToString(), StringComparer.OrdinalIgnoreCase) ? PermissionStatus.Denied : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, Status));

        /// <summary>
        /// This is always false, whereas Plugin.Permissions on Android asks the system whether a
        /// rationale should be shown.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        /// <summary>Opens the app's page of the phone's settings.</summary>
        public bool OpenAppSettings()
        {
            global::Xamarin.Forms.Device.OpenUri(new Uri("app-settings:"));
            return true;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Calendar, Camera, Location, Microphone, Photos, Storage }

    /// <summary>
    /// Only two statuses exist here, whereas Plugin.Permissions also reports Disabled, Restricted
    /// and Unknown.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        bool OpenAppSettings();
    }
}
