namespace Halo.Enums
{
    /// <summary>
    /// Captures the video resolutions supported by the Device.
    /// </summary>
    public enum VideoResolutions
    {
        /// <summary>
        /// Ordered from highest to lowest resolution, so 0 is the largest.
        /// </summary>
        Resolution1296P = 0,
        Resolution1080P = 1,
        Resolution720P = 2,
        ResolutionVGA = 3
    }
}
