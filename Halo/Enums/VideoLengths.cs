namespace Halo.Enums
{
    /// <summary>
    /// Captures the video lengths supported by the Device.
    /// </summary>
    public enum VideoLengths
    {
        /// <summary>
        /// 10 minute video length.
        /// </summary>
        Mins10 = 0,

        /// <summary>
        /// 15 minute video length.
        /// </summary>
        Mins15 = 1,

        /// <summary>
        /// 30 minute video length.
        /// </summary>
        Mins30 = 2
    }
}
