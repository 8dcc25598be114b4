using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Allania.BodyCam.Sync.Engines.LicenseControl
{
    /// <summary>
    /// What an activation tells of this machine, and where its licence is kept.
    /// </summary>
    public static class RetrievedLocal
    {
        /// <summary>
        /// The licence folder, the program's own, ending in a separator.
        /// </summary>
        public static string GetPathLicense()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetHostName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// The hardware address of the first network interface that is up, other than loopback.
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }
    }
}
