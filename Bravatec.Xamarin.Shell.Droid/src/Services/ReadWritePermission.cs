using System;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.ReadWritePermission))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// The media read/write permissions of Android 13: granted unless the device refuses "Storage"
    /// (Bravatec.Stubs.Device.DeniedPermissions), however often they are requested.
    /// </summary>
    public class ReadWritePermission : IReadWritePermission, IReadWriteVideoPermission
    {
        static Task<PermissionStatus> Status() =>
            Task.FromResult(Bravatec.Stubs.Device.DeniedPermissions.Contains("Storage", StringComparer.OrdinalIgnoreCase) ? PermissionStatus.Denied : PermissionStatus.Granted);

        public Task<PermissionStatus> CheckStatusAsync() => Status();

        public Task<PermissionStatus> RequestAsync() => Status();

        public Task<PermissionStatus> CheckVideoStatusAsync() => Status();

        public Task<PermissionStatus> RequestVideoAsync() => Status();
    }
}
