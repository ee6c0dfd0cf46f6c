// Stand-in for Microsoft.Phone.Info: facts about the phone, taken from this machine and process.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public enum PowerSource
    {
        Battery,
        External
    }

    public static class DeviceStatus
    {
        private static volatile PowerSource s_PowerSource = PowerSource.External;

        public static string DeviceName => Environment.MachineName;
        public static long DeviceTotalMemory => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public static long ApplicationCurrentMemoryUsage => Environment.WorkingSet;
        public static long ApplicationMemoryUsageLimit => DeviceTotalMemory; // no cap here
        public static PowerSource PowerSource => s_PowerSource;

        public static event EventHandler PowerSourceChanged;

        /// <summary>Host: the phone is plugged in (External) or unplugged (Battery).</summary>
        public static void SetPowerSource(PowerSource source)
        {
            s_PowerSource = source;
            PowerSourceChanged?.Invoke(null, EventArgs.Empty);
        }
    }

    public static class DeviceExtendedProperties
    {
        /// <summary>"DeviceUniqueId" gives 20 bytes, the SHA-1 of this machine's id; other names give null.</summary>
        public static object GetValue(string propertyName)
        {
            if (propertyName != "DeviceUniqueId")
                return null;
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            return SHA1.HashData(Encoding.UTF8.GetBytes(id));
        }
    }
}
