/*
 * Contract for detection sources, whose three events all use the same handler signature.
 */
namespace Sdk.Core.DevicesDetection
{
    public interface IDeviceDetection
    {
        event DeviceDetectionHandle OnDeviceDetected;
        event DeviceDetectionHandle OnDeviceRemoved;
        event DeviceDetectionHandle OnDeviceMounted;
    }
}
