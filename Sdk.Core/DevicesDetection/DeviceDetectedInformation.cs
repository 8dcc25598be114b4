/*
 * Plain data describing a detected drive, plus the callback signature that pairs that data with
 * the kind of volume change.
 */
using Sdk.Core.Enums;

namespace Sdk.Core.DevicesDetection
{
    public class DeviceDetectedInformation
    {
        public DeviceDetectedInformation()
        {

        }

        public string DriveLetter { get; set; }

        public string DriveCaption { get; set; }

        public string SerialNumber { get; set; }

    }

    public delegate void DeviceDetectionHandle(DeviceDetectedInformation detectedInformation, VolumeChangeEventType changeEventType);
}
