namespace Allania.BodyCam.Sync.Models
{
    /// <summary>
    /// A camera's id as its firmware reports it and the badge it is assigned to; a camera plugged
    /// in while the program runs has MountedBeforeApplication "0".
    /// </summary>
    public class DeviceBadgeInfo
    {
        public string DeviceId { get; set; }
        public string BadgeId { get; set; }
        public string MountedBeforeApplication { get; set; }
    }
}
