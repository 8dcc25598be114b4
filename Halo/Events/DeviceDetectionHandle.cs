using Sdk.Core.DevicesDetection;

namespace Halo.Events
{
    /// <summary>
    /// Defines how to handle changes in device detection.
    /// </summary>
    /// <param name="detectedInformation">Detected device information.</param>
    public delegate void DeviceDetectionHandle(DeviceDetectedInformation detectedInformation);
}
