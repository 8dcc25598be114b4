/*
 * Mutable holder for a device's identifier, optional GPS status and optional device clock time.
 */
using System;

namespace Sdk.Core
{
    public class DeviceInformation
    {
        public DeviceInformation()
        {

        }

        public string DeviceId { get; set; }

        public bool? GpsStatus { get; set; }

        public DateTime? DeviceDateTime{ get; set; }
    }
}
