using Sdk.Core;

namespace Halo
{
    /// <summary>
    /// Device information read from a Halo camera, with the officer id it is assigned to.
    /// </summary>
    public class HaloDeviceInformation : DeviceInformation
    {
        public string UserId { get; set; }
    }
}
