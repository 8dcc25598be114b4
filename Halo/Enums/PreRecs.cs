namespace Halo.Enums
{
    /// <summary>
    /// Captures the pre recording time supported by the Device.
    /// </summary>
    public enum PreRecs
    {
        /// <summary>
        /// Values are indices; Min15 is 5, not a duration.
        /// </summary>
        Off = 0,
        s30 = 1,
        Min1 = 2,
        Min3 = 3,
        Min5 = 4,
        Min15 = 5,
        Min30 = 6
    }
}
