/*
 * Lists auto power-off options: Off, then four minute values from Min1 to Min30, valued 0 to 4.
 */
namespace Adb.Commander20.Enums
{
    public enum AutoPowerOffFlags
    {
        Off,
        Min1,
        Min5,
        Min10,
        Min30
    }
}
