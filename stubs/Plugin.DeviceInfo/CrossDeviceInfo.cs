// Stands in for Xam.Plugin.DeviceInfo (not served by NuGet): only the device id the app reads.
// The id is this machine's /etc/machine-id, or else a GUID kept in a file of the user's
// application-data folder, so it stays the same across runs.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }

    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> current = new Lazy<IDeviceInfo>(() => new DeviceInfoImplementation());

        public static IDeviceInfo Current => current.Value;
    }

    class DeviceInfoImplementation : IDeviceInfo
    {
        string id;

        public string Id => id ?? (id = ReadId());

        static string ReadId()
        {
            const string machineIdFile = "/etc/machine-id";
            if (File.Exists(machineIdFile))
            {
                var machineId = File.ReadAllText(machineIdFile).Trim();
                if (machineId.Length > 0)
                    return machineId;
            }

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.DeviceInfo");
            var file = Path.Combine(folder, "device-id");
            if (File.Exists(file))
                return File.ReadAllText(file).Trim();

            Directory.CreateDirectory(folder);
            var newId = Guid.NewGuid().ToString("N");
            File.WriteAllText(file, newId);
            return newId;
        }
    }
}
