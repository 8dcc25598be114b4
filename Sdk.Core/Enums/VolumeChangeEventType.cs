/*
 * Kinds of volume change, numbered from one; zero names none.
 */
namespace Sdk.Core.Enums
{
    public enum VolumeChangeEventType
    {
        Inserted = 1,
        Removed = 2,
        Mount = 3,
        Unmount = 4
    }
}
