namespace Halo.Enums
{
    /// <summary>
    /// Captures the volumes supported by the Device.
    /// </summary>
    public enum Volumes
    {
        /// <summary>
        /// Off is 0, and louder settings take higher values up to High at 3.
        /// </summary>
        Off = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
