/*
 * Lists three video resolutions, from Resolution1080P as 0 to ResolutionVGA as 2.
 */
namespace Adb.Commander20.Enums
{
    public enum VideoResolutions
    {
        Resolution1080P,
        Resolution720P,
        ResolutionVGA
    }
}
