namespace Halo.Enums
{
    /// <summary>
    /// Captures the post recording time supported by the Device.
    /// </summary>
    public enum PostRecs
    {
        /// <summary>
        /// Values are indices; Min1 is 2, not a count of seconds.
        /// </summary>
        Off = 0,
        s30 = 1,
        Min1 = 2
    }
}
