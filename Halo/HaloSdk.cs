using Halo.Command;
using Halo.Enums;
using Halo.Wrapper;
using Sdk.Core.DevicesDetection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Halo
{
    /// <summary>
    /// The Halo SDK over its native interop. A watcher asks every second, from a second after
    /// construction so that the creator can subscribe first, for the first available camera and
    /// raises OnDeviceDetected and OnDeviceRemoved when one comes or goes.
    /// </summary>
    public class HaloSdk : IHaloSdk
    {
        internal const string TimeDataFormat = "yyyy-MM-dd HH:mm:ss";

        public event Events.DeviceDetectionHandle OnDeviceDetected;
        public event Events.DeviceDetectionHandle OnDeviceRemoved;
        public event Events.DeviceDetectionHandle OnDeviceMounted;

        private readonly IHaloSdkInteropWrapper _interop;
        private readonly Timer _watcher;
        private int _availableDevice = -1;

        public HaloSdk() : this(new HaloSdkInteropWrapper())
        {
        }

        internal HaloSdk(IHaloSdkInteropWrapper interop)
        {
            _interop = interop;
            CurrentDeviceId = -1;
            _watcher = new Timer(_ => WatchDevices(), null, 1000, 1000);
        }

        public int CurrentDeviceId { get; private set; }

        private void WatchDevices()
        {
            var device = _interop.GetFirstAvailableDevice();
            if (device == _availableDevice)
            {
                return;
            }
            var previous = _availableDevice;
            _availableDevice = device;
            if (previous >= 0)
            {
                OnDeviceRemoved?.Invoke(new DeviceDetectedInformation { SerialNumber = previous.ToString() });
            }
            if (device >= 0)
            {
                OnDeviceDetected?.Invoke(new DeviceDetectedInformation { SerialNumber = device.ToString() });
            }
        }

        public bool ConnectToFirstAvailableDevice()
        {
            var device = _interop.GetFirstAvailableDevice();
            if (device < 0 || !_interop.ConnectToDevice(device))
            {
                return false;
            }
            CurrentDeviceId = device;
            return true;
        }

        public bool LoginToDevice(string password)
        {
            return _interop.DeviceLogin(CurrentDeviceId, password);
        }

        public bool Mount()
        {
            if (!_interop.Mount(CurrentDeviceId))
            {
                return false;
            }
            var deviceId = _interop.GetDeviceInformation(CurrentDeviceId, HaloGetCommand.GetDeviceId);
            var drive = FindDrive(deviceId);
            OnDeviceMounted?.Invoke(new DeviceDetectedInformation
            {
                SerialNumber = deviceId,
                DriveLetter = drive?.Name,
                DriveCaption = drive?.VolumeLabel
            });
            return true;
        }

        public HaloDeviceInformation GetDeviceInformation()
        {
            DateTime time;
            return new HaloDeviceInformation
            {
                DeviceId = _interop.GetDeviceInformation(CurrentDeviceId, HaloGetCommand.GetDeviceId),
                UserId = _interop.GetDeviceInformation(CurrentDeviceId, HaloGetCommand.GetUserId),
                GpsStatus = _interop.GetDeviceFlagInformation(CurrentDeviceId, HaloGetCommand.GetGPSFlag),
                DeviceDateTime = DateTime.TryParseExact(_interop.GetDeviceInformation(CurrentDeviceId, HaloGetCommand.GetTimeData),
                    TimeDataFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? time : (DateTime?)null
            };
        }

        public bool SetDeviceId(string deviceId)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetDeviceId, deviceId);
        }

        /// <summary>
        /// The IC is the officer's id, which the camera keeps under its user id.
        /// </summary>
        public bool SetDeviceIc(string deviceIc)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetUserid, deviceIc);
        }

        public bool SyncDateTime(DateTime datetimeToSync)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetTimeData, new[]
            {
                datetimeToSync.Year, datetimeToSync.Month, datetimeToSync.Day,
                datetimeToSync.Hour, datetimeToSync.Minute, datetimeToSync.Second
            });
        }

        public bool SetGpsFlag(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetGPSFlag, flag);
        }

        public bool SetResolution(VideoResolutions resolution)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetVideoResolution, (int)resolution);
        }

        public bool SetVideoQuality(Qualitys quality)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetQuality, (int)quality);
        }

        public bool SetPhotoSize(PhotoSizes photoSize)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetPhotoSize, (int)photoSize);
        }

        public bool SetLengthOfEachVideo(VideoLengths videoLength)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetCyclicRecTime, (int)videoLength);
        }

        public bool SetLoopRecording(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetLoopVideo, flag);
        }

        public bool SetPreRecord(PreRecs preRec)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetPreRec, (int)preRec);
        }

        public bool SetPostRecord(PostRecs postRec)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetDelayRec, (int)postRec);
        }

        public bool SetAutoIR(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetIRLed, flag);
        }

        public bool SetAutoPowerOff(AutoPowerOffFlags autoPowerOffFlag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetAutoPowerOffFlag, (int)autoPowerOffFlag);
        }

        public bool SetSpeakerVolume(Volumes volume)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetVolume, (int)volume);
        }

        public bool SetRecordAfterStartup(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetAutoRecFlag, flag);
        }

        /// <summary>
        /// The camera notifies a running recording by vibrating, so the setting is its motor flag.
        /// </summary>
        public bool SetRecordNotification(RecordNotifications recordNotification)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetMotoRecFlag, (int)recordNotification);
        }

        public bool SetMotionDetection(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetMotionDet, flag);
        }

        public bool SetStealthMode(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetMuteLedSwitch, flag);
        }

        public bool SetFrontButtonLED(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetRedV5LedBoard, flag);
        }

        public bool SetPreRecMute(bool flag)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetPreFileAudio, flag);
        }

        public bool SetWifiPassword(string password)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetWifiPassword, password);
        }

        public bool SetPassword(string password)
        {
            return _interop.SetDeviceInformation(CurrentDeviceId, HaloSetCommand.SetPassword, password);
        }

        /// <summary>
        /// The camera's media on its mounted drive, the removable drive labelled with its id.
        /// </summary>
        public IList<string> GetFiles(string deviceId)
        {
            var drive = FindDrive(deviceId);
            var media = drive == null ? null : Path.Combine(drive.RootDirectory.FullName, "DCIM", "100MEDIA");
            if (media == null || !Directory.Exists(media))
            {
                return new List<string>();
            }
            return Directory.GetFiles(media).ToList();
        }

        public bool Format(string deviceId)
        {
            var drive = FindDrive(deviceId);
            if (drive == null)
            {
                return false;
            }
            foreach (var file in drive.RootDirectory.GetFiles("*", SearchOption.AllDirectories))
            {
                file.Delete();
            }
            return true;
        }

        private static DriveInfo FindDrive(string deviceId)
        {
            return DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable && d.IsReady && d.VolumeLabel == deviceId);
        }
    }
}
