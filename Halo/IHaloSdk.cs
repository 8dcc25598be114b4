using Halo.Enums;
using System;
using System.Collections.Generic;

namespace Halo
{
    /// <summary>
    /// Exposes the functionality of Halo SDK.
    /// </summary>
    public interface IHaloSdk
    {
        /// <summary>
        /// Occurs when a device is detected.
        /// </summary>
        event Events.DeviceDetectionHandle OnDeviceDetected;

        /// <summary>
        /// Occurs when a device is removed.
        /// </summary>
        event Events.DeviceDetectionHandle OnDeviceRemoved;
        
        /// <summary>
        /// Occurs when a device has been mounted.
        /// </summary>
        event Events.DeviceDetectionHandle OnDeviceMounted;

        /// <summary>
        /// Retrieves detailed device information.
        /// </summary>
        /// <returns>Detailed device information.</returns>
        HaloDeviceInformation GetDeviceInformation();

        /// <summary>
        /// Gets the current device identifier.
        /// </summary>
        /// <value>
        /// The current device identifier.
        /// </value>
        int CurrentDeviceId { get; }

        /// <summary>
        /// Connects to the first available device.
        /// </summary>
        /// <returns>If the connection succeeded.</returns>
        bool ConnectToFirstAvailableDevice();

        /// <summary>
        /// Logs in to the connected device using the provided password.
        /// </summary>
        /// <param name="password">The device password.</param>
        /// <returns>If the login was successful or not.</returns>
        bool LoginToDevice(string password);

        /// <summary>
        /// Mounts the connected device.
        /// </summary>
        /// <returns>If the mounting was successful or not.</returns>
        bool Mount();

        /// <summary>
        /// Sets the device identifier.
        /// </summary>
        /// <param name="deviceId">The new device identifier.</param>
        /// <returns>If the setting of device id succeeded or not.</returns>
        bool SetDeviceId(string deviceId);

        /// <summary>
        /// Sets the device IC.
        /// </summary>
        /// <param name="deviceIc">The new device IC.</param>
        /// <returns>If the setting of device IC succeeded or not.</returns>
        bool SetDeviceIc(string deviceIc);

        /// <summary>
        /// Synchronizes the date time settings for the device.
        /// </summary>
        /// <param name="datetimeToSync">The DateTime to sync.</param>
        /// <returns>If the synchronization was successful or not.</returns>
        bool SyncDateTime(DateTime datetimeToSync);

        /// <summary>
        /// Sets the GPS location flag.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> to turn on GPS, otherwise <c>false</c>.</param>
        /// <returns>If the setting of GPS flag succeeded or not.</returns>
        bool SetGpsFlag(bool flag);

        /// <summary>
        /// Sets the device resolution.
        /// </summary>
        /// <param name="resolution">The resolution to set.</param>
        /// <returns>If the setting of device resolution succeeded or not.</returns>
        bool SetResolution(VideoResolutions resolution);

        /// <summary>
        /// Sets the device video quality.
        /// </summary>
        /// <param name="quality">The video quality to set.</param>
        /// <returns>If the setting of device video quality succeeded or not.</returns>
        bool SetVideoQuality(Qualitys quality);

        /// <summary>
        /// Sets the size of the photo.
        /// </summary>
        /// <param name="photoSize">The photo size.</param>
        /// <returns>If the setting of photo size succeeded or not.</returns>
        bool SetPhotoSize(PhotoSizes photoSize);

        /// <summary>
        /// Sets the length of each video.
        /// </summary>
        /// <param name="videoLength">The video length to set.</param>
        /// <returns>If the setting of video length succeeded or not.</returns>
        bool SetLengthOfEachVideo(VideoLengths videoLength);

        /// <summary>
        /// Sets the loop recording state flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> enables loop recording, otherwise <c>false</c>.</param>
        /// <returns>If the setting of loop recording succeeded or not.</returns>
        bool SetLoopRecording(bool flag);

        /// <summary>
        /// Sets the pre recording time.
        /// </summary>
        /// <param name="preRec">The pre recording time to set.</param>
        /// <returns>If the setting of pre recording succeeded or not.</returns>
        bool SetPreRecord(PreRecs preRec);

        /// <summary>
        /// Sets the post recording time.
        /// </summary>
        /// <param name="postRec">The post recording time.</param>
        /// <returns>If the setting of post recording time succeeded or not.</returns>
        bool SetPostRecord(PostRecs postRec);

        /// <summary>
        /// Sets the automatic infra-red mode flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on automatic infra-red mode, otherwise <c>false</c>.</param>
        /// <returns>If the setting of automatic infra-red mode succeeded or not.</returns>
        bool SetAutoIR(bool flag);

        /// <summary>
        /// Sets the automatic device power off timer.
        /// </summary>
        /// <param name="autoPowerOffFlag">The automatic device power off timer flag.</param>
        /// <returns>If the setting of automatic device power off timer succeeded or not.</returns>
        bool SetAutoPowerOff(AutoPowerOffFlags autoPowerOffFlag);

        /// <summary>
        /// Sets the speaker volume.
        /// </summary>
        /// <param name="volume">The volume to set.</param>
        /// <returns>If the setting of speaker volume succeeded or not.</returns>
        bool SetSpeakerVolume(Volumes volume);

        /// <summary>
        /// Sets the record after startup flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on record immediately after startup, otherwise <c>false</c>.</param>
        /// <returns>If the setting of record after startup succeeded or not.</returns>
        bool SetRecordAfterStartup(bool flag);

        /// <summary>
        /// Sets the record notification frequency.
        /// </summary>
        /// <param name="recordNotification">The record notification.</param>
        /// <returns>If the setting of record notification frequency succeeded or not.</returns>
        bool SetRecordNotification(RecordNotifications recordNotification);

        /// <summary>
        /// Sets the motion detection flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on motion detection, otherwise <c>false</c>.</param>
        /// <returns>If the setting of motion detection succeeded or not.</returns>
        bool SetMotionDetection(bool flag);

        /// <summary>
        /// Sets the stealth mode flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on stealth mode, otherwise <c>false</c>.</param>
        /// <returns>If the setting of stealth mode succeeded or not.</returns>
        bool SetStealthMode(bool flag);

        /// <summary>
        /// Sets the front button LED flags.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on the front button LED, otherwise <c>false</c>.</param>
        /// <returns>If the setting of the front button LED succeeded or not.</returns>
        bool SetFrontButtonLED(bool flag);

        /// <summary>
        /// Sets the pre recording mute flag.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> turns on the pre recording mute feature, otherwise <c>false</c>.</param>
        /// <returns>If the setting of pre recording mute succeeded or not.</returns>
        bool SetPreRecMute(bool flag);

        /// <summary>
        /// Sets the wifi password.
        /// </summary>
        /// <param name="password">The new device password.</param>
        /// <returns>If the setting of new device password succeeded or not.</returns>
        bool SetWifiPassword(string password);

        /// <summary>
        /// Sets the device password.
        /// </summary>
        /// <param name="password">The new device password.</param>
        /// <returns>If the setting of new device password succeeded or not.</returns>
        bool SetPassword(string password);

        /// <summary>
        /// Gets the files in the connected device.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>Files in the connected device.</returns>
        IList<string> GetFiles(string deviceId);

        /// <summary>
        /// Formats the connected device.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>The format operation result.</returns>
        bool Format(string deviceId);
    }
}
