// Stand-in for the DeviceId.Windows.Wmi package, which NuGet does not serve here: the three
// DeviceIdBuilder methods that Utils.GetMacID calls, each adding one component read through WMI.
using System;
using System.IO;
using System.Management;
using DeviceId.Components;

namespace DeviceId
{
    public static class WmiDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new DeviceIdComponent(() => QueryWmi("Win32_Processor", "ProcessorId", "")));
        }

        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() => QueryWmi("Win32_BaseBoard", "SerialNumber", "")));
        }

        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new DeviceIdComponent(() => QueryWmi("Win32_LogicalDisk", "VolumeSerialNumber",
                string.Format(" WHERE DeviceID = '{0}'", Path.GetPathRoot(Environment.SystemDirectory).TrimEnd('\\')))));
        }

        private static string QueryWmi(string wmiClass, string property, string where)
        {
            using (var searcher = new ManagementObjectSearcher(string.Format("SELECT {0} FROM {1}{2}", property, wmiClass, where)))
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    return Convert.ToString(item[property]);
                }
            }

            return "";
        }
    }
}
