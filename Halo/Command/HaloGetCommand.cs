/*
 * Names the kinds of device information that IHaloSdkInteropWrapper can read; a member is passed
 * as the command argument to its GetDeviceInformation, GetDeviceFlagInformation or
 * GetDeviceIndexInformation methods.
 */
namespace Halo.Command
{
    /// <summary>
    /// Encapsulates the Halo SDK get commands.
    /// </summary>
    internal enum HaloGetCommand
    {
        GetTimeData = 0,
        GetDeviceId = 1,
        GetUserId = 2,
        GetStatus = 3,
        GetVideoResolution = 4,
        GetPhotoSize = 5,
        GetQuality = 6,
        GetLoopVideo = 7,
        GetCyclicRecTime = 8,
        GetLanguage = 9,
        GetVolume = 10,
        GetDeviceIC = 11,
        GetPreRec = 12,
        GetDelayRec = 13,
        GetIRLed = 14,
        GetVersionNumber = 15,
        GetWifiSsid = 16,
        GetGPSFlag = 17,
        GetAutoPowerOffFlag = 18,
        /// <summary>
        /// Numbering jumps from 18 to 23 here and later skips 28-29 and 31-32, so each value is
        /// written out explicitly.
        /// </summary>
        GETAutoRecFlag = 23,
        GETMotoRecFlag = 24,
        GETMotionDet = 25,
        GETMuteLedSwitch = 26,
        GETRedV5LedBoard = 27,
        GetWifiPassword = 30,
        GetPreFileAudio = 33
    }
}
