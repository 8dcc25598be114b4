/*
 * Exercises HaloSdk over HaloSdkInteropWrapper, the camera interface it is built on. Each test
 * connects and logs in, then checks one area. Setters are checked by reading the stored value back
 * through the wrapper, the date is synced to the second, and device events are awaited. Calls made
 * out of order or with the camera detached are expected to fail. Connect must come before login,
 * and login before setters and Mount.
 */
using System;
using System.Threading;
using Halo;
using Halo.Command;
using Halo.Enums;
using Halo.Wrapper;
using Xunit;

namespace AllaniaBodyCamSync.Tests
{
    public class HaloTests
    {
        /// <summary>
        /// A newly created wrapper accepts this password at login.
        /// </summary>
        private const string Password = "<device-admin-id>";
        /// <summary>
        /// The handle the wrapper gives its camera; detection events carry this number as text in
        /// SerialNumber.
        /// </summary>
        private const int Camera = HaloSdkInteropWrapper.CameraHandle;

        /// <summary>
        /// Connects and logs in, failing the test at once if either step is refused, so later
        /// assertions only concern the call under test.
        /// </summary>
        private static HaloSdk LoggedIn(HaloSdkInteropWrapper camera)
        {
            var sdk = new HaloSdk(camera);
            Assert.True(sdk.ConnectToFirstAvailableDevice());
            Assert.True(sdk.LoginToDevice(Password));
            return sdk;
        }

        [Fact]
        public void Connect_log_in_and_read_the_information_as_the_program_does()
        {
            // Created without a wrapper, as the program does, and still expected to connect to the
            // same camera handle.
            IHaloSdk sdk = new HaloSdk();
            Assert.True(sdk.ConnectToFirstAvailableDevice());
            Assert.Equal(Camera, sdk.CurrentDeviceId);
            Assert.True(sdk.LoginToDevice(Password));
            var information = sdk.GetDeviceInformation();
            Assert.Equal("H000001", information.DeviceId);
            // A new camera reports an empty user id rather than null, and GPS off.
            Assert.Equal("", information.UserId);
            Assert.False(information.GpsStatus);
            Assert.NotNull(information.DeviceDateTime);
            Assert.True(sdk.Mount());
        }

        [Fact]
        public void Every_setting_is_sent_with_its_command_code_and_reads_back()
        {
            var camera = new HaloSdkInteropWrapper();
            var sdk = LoggedIn(camera);

            // SetDeviceIc sets the value that GetDeviceInformation returns as UserId.
            Assert.True(sdk.SetDeviceId("H123456"));
            Assert.True(sdk.SetDeviceIc("B4711"));
            Assert.True(sdk.SetGpsFlag(true));
            var information = sdk.GetDeviceInformation();
            Assert.Equal("H123456", information.DeviceId);
            Assert.Equal("B4711", information.UserId);
            Assert.True(information.GpsStatus);

            Assert.True(sdk.SetResolution(VideoResolutions.Resolution720P));
            Assert.True(sdk.SetVideoQuality(Qualitys.Low));
            Assert.True(sdk.SetPhotoSize(PhotoSizes.PhotoSize8M));
            Assert.True(sdk.SetLengthOfEachVideo(VideoLengths.Mins30));
            Assert.True(sdk.SetPreRecord(PreRecs.Min15));
            Assert.True(sdk.SetPostRecord(PostRecs.Min1));
            Assert.True(sdk.SetAutoPowerOff(AutoPowerOffFlags.Min10));
            Assert.True(sdk.SetSpeakerVolume(Volumes.Medium));
            Assert.True(sdk.SetRecordNotification(RecordNotifications.s90));
            // These reads go straight to the wrapper by get command and return the stored index.
            // For example, Resolution720P reads back as 2, PhotoSize8M as 5, PreRecs.Min15 as 5,
            // AutoPowerOffFlags.Min10 as 3 and RecordNotifications.s90 as 4.
            Assert.Equal(2, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetVideoResolution));
            Assert.Equal(2, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetQuality));
            Assert.Equal(5, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetPhotoSize));
            Assert.Equal(2, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetCyclicRecTime));
            Assert.Equal(5, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetPreRec));
            Assert.Equal(2, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetDelayRec));
            Assert.Equal(3, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetAutoPowerOffFlag));
            Assert.Equal(2, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GetVolume));
            // The record notification setting is read back through GETMotoRecFlag.
            Assert.Equal(4, camera.GetDeviceIndexInformation(Camera, HaloGetCommand.GETMotoRecFlag));

            // Setters and get commands are paired by position, so both arrays must keep the same
            // order and length.
            var flags = new Func<bool, bool>[] { sdk.SetLoopRecording, sdk.SetAutoIR, sdk.SetRecordAfterStartup, sdk.SetMotionDetection, sdk.SetStealthMode, sdk.SetFrontButtonLED, sdk.SetPreRecMute };
            var reads = new[] { HaloGetCommand.GetLoopVideo, HaloGetCommand.GetIRLed, HaloGetCommand.GETAutoRecFlag, HaloGetCommand.GETMotionDet, HaloGetCommand.GETMuteLedSwitch, HaloGetCommand.GETRedV5LedBoard, HaloGetCommand.GetPreFileAudio };
            for (var n = 0; n < flags.Length; n++)
            {
                Assert.True(flags[n](true));
                Assert.True(camera.GetDeviceFlagInformation(Camera, reads[n]));
            }

            Assert.True(sdk.SetWifiPassword("wifi-secret"));
            // The wifi password is read back as a string through the wrapper's text read.
            Assert.Equal("wifi-secret", camera.GetDeviceInformation(Camera, HaloGetCommand.GetWifiPassword));
        }

        [Fact]
        public void The_date_and_time_sync_to_the_second()
        {
            var sdk = LoggedIn(new HaloSdkInteropWrapper());
            // The time includes seconds, and the round trip must keep them; fractions of a second
            // are not checked.
            var time = new DateTime(2026, 3, 15, 8, 30, 45);
            Assert.True(sdk.SyncDateTime(time));
            Assert.Equal(time, sdk.GetDeviceInformation().DeviceDateTime);
        }

        [Fact]
        public void A_camera_that_comes_goes_and_mounts_raises_its_events()
        {
            var camera = new HaloSdkInteropWrapper();
            var sdk = new HaloSdk(camera);
            var detected = new ManualResetEventSlim();
            var removed = new ManualResetEventSlim();
            var mounted = new ManualResetEventSlim();
            // Detection arrives without any call from the test and carries the handle as text,
            // while the mount event carries the device id H000001.
            sdk.OnDeviceDetected += info => { if (info.SerialNumber == Camera.ToString()) detected.Set(); };
            sdk.OnDeviceRemoved += info => removed.Set();
            sdk.OnDeviceMounted += info => { if (info.SerialNumber == "H000001") mounted.Set(); };

            // Detection and removal are awaited for up to 3000 ms each, so they may be raised on
            // another thread.
            Assert.True(detected.Wait(3000));
            Assert.True(sdk.ConnectToFirstAvailableDevice() && sdk.LoginToDevice(Password) && sdk.Mount());
            // Mounted is checked without waiting, so Mount must raise its event before it returns
            // true.
            Assert.True(mounted.IsSet);
            // Detaching the camera is what makes the removal event fire.
            camera.Attached = false;
            Assert.True(removed.Wait(3000));
        }

        [Fact]
        public void Wrong_password_no_camera_and_calls_before_connecting_are_refused()
        {
            var camera = new HaloSdkInteropWrapper();
            var sdk = new HaloSdk(camera);
            // Before connecting, login, setters and Mount return false, and the information read
            // returns an object whose DeviceId is null instead of throwing.
            Assert.False(sdk.LoginToDevice(Password));
            Assert.False(sdk.SetGpsFlag(true));
            Assert.False(sdk.Mount());
            Assert.Null(sdk.GetDeviceInformation().DeviceId);

            Assert.True(sdk.ConnectToFirstAvailableDevice());
            Assert.False(sdk.LoginToDevice("wrong"));
            // After a refused login, Mount still fails; only a successful login allows it.
            Assert.False(sdk.Mount());
            Assert.True(sdk.LoginToDevice(Password));
            Assert.True(sdk.SetPassword("new-password"));
            // SetPassword takes effect at once: the old password is refused and the new one
            // accepted on the same connection.
            Assert.False(sdk.LoginToDevice(Password));
            Assert.True(sdk.LoginToDevice("new-password"));

            camera.Attached = false;
            // With the camera detached, connecting fails, the file list is empty rather than null
            // and Format returns false.
            Assert.False(sdk.ConnectToFirstAvailableDevice());
            Assert.Empty(sdk.GetFiles("H000001"));
            Assert.False(sdk.Format("H000001"));
        }
    }
}
