using System;
using System.IO;
using System.Threading;
using Adb.Commander20.Sdk;
using Xunit;
using StandInAdbServer = AdbServerStandIn.AdbServer;

namespace AllaniaBodyCamSync.Tests
{
    /// <summary>
    /// The stand-in adb server with one camera, started for these tests on 127.0.0.1:5037.
    /// </summary>
    public class AdbServerFixture : IDisposable
    {
        /// <summary>
        /// The only serial the server is built with; the tests use "NOSUCHCAMERA" for a camera it
        /// does not have.
        /// </summary>
        public const string Serial = "C20TEST01";

        public AdbServerFixture()
        {
            Server = new StandInAdbServer(Serial);
            Server.Start();
            Wrapper = NewWrapper();
        }

        public StandInAdbServer Server { get; private set; }

        public AdbSdkWrapper Wrapper { get; private set; }

        /// <summary>
        /// The wrapper's finalizer kills the adb server; the tests keep theirs from doing so.
        /// </summary>
        public static AdbSdkWrapper NewWrapper()
        {
            var wrapper = new AdbSdkWrapper();
            GC.SuppressFinalize(wrapper);
            return wrapper;
        }

        /// <summary>
        /// Gives a new object on each call, so a test can change fields without touching other
        /// tests; DeviceId C20-0001, UserId B4711 and 720P are the values checked after the single
        /// setters run.
        /// </summary>
        public Commander20Information Information()
        {
            return new Commander20Information
            {
                serialId = Serial, DeviceId = "C20-0001", UserId = "B4711", Current_Resolution = "720P",
                IrLED = "1", GpsSwitch = "1", SwitchWifi = "1", IsFlight = "1", IsImage = "1"
            };
        }

        public void Dispose()
        {
            // Runs once, after every test in the collection has finished.
            Server.Stop();
        }
    }

    /// <summary>
    /// Runs apart from the other collections: the time test switches the process's time zone.
    /// </summary>
    [CollectionDefinition("Adb", DisableParallelization = true)]
    public class AdbCollection : ICollectionFixture<AdbServerFixture>
    {
    }

    [Collection("Adb")]
    public class AdbCommander20Tests
    {
        private readonly AdbServerFixture _adb;

        public AdbCommander20Tests(AdbServerFixture adb)
        {
            _adb = adb;
        }

        /// <summary>
        /// Cast to string, so a setting that holds anything but a string makes the test throw.
        /// </summary>
        private string Camera(string setting)
        {
            return (string)_adb.Server.Camera[setting];
        }

        [Fact]
        public void InitDevice_mounts_the_camera_and_InitDeviceWithOutMounted_does_not()
        {
            var wrapper = AdbServerFixture.NewWrapper();
            // Cleared first, so the next assert shows that InitDeviceWithOutMounted left it false
            // and InitDevice is what sets it.
            _adb.Server.Mounted = false;
            Assert.True(wrapper.InitDeviceWithOutMounted(AdbServerFixture.Serial));
            Assert.False(_adb.Server.Mounted);
            Assert.True(wrapper.InitDevice(AdbServerFixture.Serial));
            Assert.True(_adb.Server.Mounted);
        }

        [Fact]
        public void GetDeviceInformation_reads_the_camera_settings()
        {
            // B0815 differs from the B4711 in Information, so a match proves the value was read
            // from the camera.
            _adb.Server.Camera["UserId"] = "B0815";
            var information = _adb.Wrapper.GetDeviceInformation(AdbServerFixture.Serial);
            Assert.Equal("B0815", information.UserId);
            Assert.Equal(AdbServerFixture.Serial, information.serialId);
            Assert.Equal(new[] { "1080P", "720P", "VGA" }, information.resolution);
        }

        [Fact]
        public void SetAllDeviceInformation_sends_every_setting_at_once()
        {
            var information = _adb.Information();
            // VGA and "0" differ from the defaults, and the other settings keep "1", so the reads
            // below check both changed and unchanged settings.
            information.Current_Resolution = "VGA";
            information.IsFlight = "0";
            Assert.True(_adb.Wrapper.SetAllDeviceInformation(information));
            var read = _adb.Wrapper.GetDeviceInformation(AdbServerFixture.Serial);
            Assert.Equal("VGA", read.Current_Resolution);
            Assert.Equal("1", read.IrLED);
            Assert.Equal("1", read.GpsSwitch);
            Assert.Equal("1", read.SwitchWifi);
            Assert.Equal("0", read.IsFlight);
            Assert.Equal("1", read.IsImage);
        }

        [Fact]
        public void Each_single_setting_reaches_the_camera_even_as_a_new_wrapper_first_call()
        {
            // Paired with settings by index, for example setters[2], SetResolutionInformation,
            // with "Current_Resolution", so the two arrays must stay in the same order.
            var setters = new Func<AdbSdkWrapper, Commander20Information, bool>[]
            {
                (w, i) => w.SetFlightModeInformation(i), (w, i) => w.SetDeviceInformation(i), (w, i) => w.SetResolutionInformation(i),
                (w, i) => w.SetIrLEDInformation(i), (w, i) => w.SetGPSInformation(i), (w, i) => w.SetWIFIInformation(i),
                (w, i) => w.SetWaterMarkInformation(i), (w, i) => w.SetBadgeInformation(i)
            };
            var settings = new[] { "IsFlight", "DeviceId", "Current_Resolution", "IrLED", "GpsSwitch", "SwitchWifi", "IsImage", "UserId" };
            for (var n = 0; n < setters.Length; n++)
            {
                // Marked "unset" before each call, and each setter runs on a fresh wrapper, so the
                // setting can only change if that setter works as the wrapper's first call.
                _adb.Server.Camera[settings[n]] = "unset";
                Assert.True(setters[n](AdbServerFixture.NewWrapper(), _adb.Information()));
                Assert.NotEqual("unset", Camera(settings[n]));
            }
            Assert.Equal("C20-0001", Camera("DeviceId"));
            Assert.Equal("B4711", Camera("UserId"));
            Assert.Equal("720P", Camera("Current_Resolution"));
        }

        [Fact]
        public void The_time_syncs_with_the_time_zone_and_in_milliseconds()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // TimeZoneInfo caches the local zone, so the cache is cleared after TZ is set here and
            // again after it is restored below.
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.True(_adb.Wrapper.SyncDeviceLocaleTime(AdbServerFixture.Serial));
                Assert.Equal("Europe/Berlin", _adb.Server.Shell["persist.sys.timezone"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }

            // Whole seconds turned into milliseconds; the range from 1000 below to 5000 above
            // allows for that rounding and a slow call.
            var before = DateTimeOffset.UtcNow.ToUnixTimeSeconds() * 1000;
            Assert.True(_adb.Wrapper.SyncDeviceLocaleTime(AdbServerFixture.Serial));
            Assert.Equal("1", _adb.Server.Shell["auto_time"]);
            Assert.False(string.IsNullOrEmpty(_adb.Server.Shell["persist.sys.timezone"]));
            Assert.InRange(long.Parse(Camera("Time")), before - 1000, before + 5000);

            // The read comes first because SyncDeviceLocaleTimeWithAdb takes no serial, as in the
            // port test below, where commands reach the camera that was last read.
            _adb.Wrapper.GetDeviceInformation(AdbServerFixture.Serial);
            Assert.True(_adb.Wrapper.SyncDeviceLocaleTimeWithAdb());
            // Only the first four characters, month and day, are compared, so the exact minute the
            // camera got does not matter.
            Assert.Equal(DateTime.Now.ToString("MMddHHmmyyyy").Substring(0, 4), Camera("Time").Substring(0, 4));

            // Reset so the next assert shows that SyncTime wrote the time, and Mounted is cleared
            // to show that SyncTime leaves the camera unmounted.
            _adb.Server.Camera["Time"] = "unset";
            _adb.Server.Mounted = false;
            _adb.Wrapper.SyncTime();
            Assert.False(_adb.Server.Mounted);
            Assert.Equal(DateTime.Now.ToString("MMddHHmmyyyy").Substring(0, 4), Camera("Time").Substring(0, 4));
        }

        [Fact]
        public void Cellular_data_and_roaming_are_switched_as_root()
        {
            // Both are switched on and then off, so each of "1" and "0" is checked for both
            // settings.
            _adb.Wrapper.UpdateCellularData(AdbServerFixture.Serial, true);
            _adb.Wrapper.UpdateMobileDataRoaming(AdbServerFixture.Serial, true);
            Assert.Equal("1", _adb.Server.Shell["mobile_data"]);
            Assert.Equal("1", _adb.Server.Shell["data_roaming"]);
            _adb.Wrapper.UpdateCellularData(AdbServerFixture.Serial, false);
            _adb.Wrapper.UpdateMobileDataRoaming(AdbServerFixture.Serial, false);
            Assert.Equal("0", _adb.Server.Shell["mobile_data"]);
            Assert.Equal("0", _adb.Server.Shell["data_roaming"]);
        }

        [Fact]
        public void Port_commands_reach_the_camera_that_was_last_read()
        {
            _adb.Wrapper.InitDeviceWithOutMounted(AdbServerFixture.Serial);
            _adb.Wrapper.GetDeviceInformation(AdbServerFixture.Serial);
            // Cleared so the assert after MountDevice shows that the mount came from MountDevice.
            _adb.Server.Mounted = false;
            Assert.True(_adb.Wrapper.Login());
            Assert.True(_adb.Wrapper.FormatDevice());
            Assert.True(_adb.Wrapper.FactoryReset());
            _adb.Wrapper.GetDevice();
            Assert.True(_adb.Wrapper.MountDevice());
            Assert.True(_adb.Server.Mounted);
            Assert.True(_adb.Wrapper.RemoveDevice(AdbServerFixture.Serial));
        }

        [Fact]
        public void Plugging_raises_the_device_events_and_the_service_stops_and_restarts()
        {
            // A fresh wrapper, so its events are not tied to the wrapper the other tests share.
            var wrapper = AdbServerFixture.NewWrapper();
            var connected = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            // Connect counts only once the camera reports AdbDeviceState.Device, not an earlier
            // state.
            wrapper.DeviceConnected += (serial, state) => { if (serial == AdbServerFixture.Serial && state == AdbDeviceState.Device) connected.Set(); };
            wrapper.DeviceDisconnected += (serial, state) => { if (serial == AdbServerFixture.Serial) disconnected.Set(); };
            // Half a second so the unplug comes after the wrapper has begun to follow the device
            // list.
            Thread.Sleep(500);

            _adb.Server.Plugged = false;
            // Wait returns false after five seconds without the event, which fails the assert.
            Assert.True(disconnected.Wait(5000));
            _adb.Server.Plugged = true;
            Assert.True(connected.Wait(5000));

            wrapper.StopAdbService();
            Assert.True(_adb.Server.Stopped.WaitOne(5000));
            // With the server stopped, the wrapper gives null here rather than throwing.
            Assert.Null(wrapper.GetDeviceInformation(AdbServerFixture.Serial));
            // The shared server is started again before the restart, and the tests that follow
            // need it running.
            _adb.Server.Start();
            wrapper.RestartAdbService();
            Assert.NotNull(wrapper.GetDeviceInformation(AdbServerFixture.Serial));
        }

        [Fact]
        public void Bad_serials_and_a_missing_device_id_are_refused()
        {
            // An empty or null serial throws, while an unknown one gives false or null.
            Assert.Throws<InvalidDataException>(() => _adb.Wrapper.InitDevice(""));
            Assert.Throws<InvalidDataException>(() => _adb.Wrapper.GetDeviceInformation(null));
            Assert.False(_adb.Wrapper.InitDevice("NOSUCHCAMERA"));
            Assert.Null(_adb.Wrapper.GetDeviceInformation("NOSUCHCAMERA"));
            var unknown = _adb.Information();
            unknown.serialId = "NOSUCHCAMERA";
            Assert.False(_adb.Wrapper.SetAllDeviceInformation(unknown));
            var noId = _adb.Information();
            noId.DeviceId = "";
            Assert.Throws<InvalidDataException>(() => _adb.Wrapper.SetBadgeInformation(noId));
            // Asked for the DeviceId C20-0001 rather than the serial, the wrapper finds no files.
            Assert.Empty(_adb.Wrapper.GetFiles("C20-0001"));
        }
    }
}
