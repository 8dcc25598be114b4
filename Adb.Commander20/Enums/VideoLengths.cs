/*
 * Lists three video lengths, from Mins10 as 0 to Mins30 as 2.
 */
namespace Adb.Commander20.Enums
{
    public enum VideoLengths
    {
        Mins10,
        Mins15,
        Mins30
    }
}
