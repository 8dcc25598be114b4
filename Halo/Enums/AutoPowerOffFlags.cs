namespace Halo.Enums
{
    /// <summary>
    /// Captures the automatic power off flags for the Device.
    /// </summary>
    public enum AutoPowerOffFlags
    {
        /// <summary>
        /// Values are ordinal indices, not minutes: Min30 is 4, not 30.
        /// </summary>
        Off = 0,
        Min1 = 1,
        Min5 = 2,
        Min10 = 3,
        Min30 = 4
    }
}
