namespace Allania.BodyCam.Sync.Engines.MetaData
{
    /// <summary>
    /// The category that the officer gave one media file on the camera.
    /// </summary>
    public class MetaDataInfo
    {
        public string FileName { get; set; }
        public classification Classification { get; set; }
    }
}
