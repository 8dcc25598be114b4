/*
 * Names the kinds of device setting that IHaloSdkInteropWrapper can write; a member goes to one of
 * its SetDeviceInformation overloads, which take the new value as a string, int array, bool or
 * int.
 */
namespace Halo.Command
{
    /// <summary>
    /// Encapsulates the Halo SDK set commands.
    /// </summary>
    internal enum HaloSetCommand
    {
        SetTimeData = 0,
        SendPassword = 1,
        SetPassword = 2,
        SetDeviceId = 3,
        SetUserid = 4,
        SetMode = 5,
        SetExit = 6,
        /// <summary>
        /// A setting's number here need not match its get counterpart: SetVideoResolution is 7
        /// while GetVideoResolution is 4.
        /// </summary>
        SetVideoResolution = 7,
        SetPhotoSize = 8,
        SetQuality = 9,
        SetLoopVideo = 10,
        SetCyclicRecTime = 11,
        SetLanguage = 12,
        SetVolume = 13,
        SetOriginalSetting = 14,
        SetPreRec = 15,
        SetDelayRec = 16,
        SetIRLed = 17,
        SetGPSFlag = 18,
        SetAutoPowerOffFlag = 19,
        SetAutoRecFlag = 23,
        SetMotoRecFlag = 24,
        SetMotionDet = 25,
        SetMuteLedSwitch = 26,
        SetRedV5LedBoard = 27,
        SetWifiPassword = 32,
        SetPreFileAudio = 35
    }
}
