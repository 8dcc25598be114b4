namespace Halo.Enums
{
    /// <summary>
    /// Captures the record notification times supported by the Device.
    /// </summary>
    public enum RecordNotifications
    {
        /// <summary>
        /// Values are indices; s90 is 4, not ninety seconds.
        /// </summary>
        Off = 0,
        s10 = 1,
        s30 = 2,
        s60 = 3,
        s90 = 4
    }
}
