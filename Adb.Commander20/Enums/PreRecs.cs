/*
 * Lists seven pre-recording options, from Off as 0 to Min30 as 6.
 */
namespace Adb.Commander20.Enums
{
    public enum PreRecs
    {
        Off,
        s30,
        Min1,
        Min3,
        Min5,
        Min15,
        Min30
    }
}
