namespace Halo.Enums
{
    /// <summary>
    /// Captures the video qualities supported by the Device.
    /// </summary>
    public enum Qualitys
    {
        /// <summary>
        /// Ordered from best to worst, so a higher value means lower quality.
        /// </summary>
        High = 0,
        Medium = 1,
        Low = 2
    }
}
