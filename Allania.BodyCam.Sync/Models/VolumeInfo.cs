namespace Allania.BodyCam.Sync.Models
{
    /// <summary>
    /// A volume as WMI and diskpart report it. Status is "" until the volume is picked up, then
    /// "P".
    /// </summary>
    public class VolumeInfo
    {
        public string GUID { get; set; }
        public string DriveLetter { get; set; }
        public string DriveType { get; set; }
        public string DriveLabel { get; set; }
        public string VolumeNo { get; set; }
        public string Status { get; set; }
    }
}
