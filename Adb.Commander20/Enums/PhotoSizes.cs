/*
 * Lists eight photo sizes, from PhotoSize32M as 0 down to PhotoSize3M as 7.
 */
namespace Adb.Commander20.Enums
{
    public enum PhotoSizes
    {
        PhotoSize32M,
        PhotoSize21M,
        PhotoSize16M,
        PhotoSize12M,
        PhotoSize10M,
        PhotoSize8M,
        PhotoSize5M,
        PhotoSize3M
    }
}
