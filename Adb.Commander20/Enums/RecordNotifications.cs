/*
 * Lists five record notification options, Off then s10 to s90, valued 0 to 4.
 */
namespace Adb.Commander20.Enums
{
    public enum RecordNotifications
    {
        Off,
        s10,
        s30,
        s60,
        s90
    }
}
