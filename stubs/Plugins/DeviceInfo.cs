// Stands in for Xam.Plugin.DeviceInfo: a device id made once and kept in the device's data folder,
// and the OS version of the device stand-in.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string Id
        {
            get
            {
                var file = Path.Combine(Bravatec.Stubs.Device.DataFolder, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public Version VersionNumber => Bravatec.Stubs.Device.OsVersion;
        public string Version => VersionNumber.ToString();
    }
}
