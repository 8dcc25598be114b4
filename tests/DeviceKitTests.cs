/*
 * Tests VisionManager and its files against camera folders written to disk. PlugCamera writes one
 * folder per serial with a camera.ini and generated files. ScanDevices turns those folders into
 * VisionDevice entries and raises inserted and removed events. Send passes device-change window
 * messages straight to the manager's detector. The constructor and Dispose wipe the camera folder,
 * so each test, run in a fresh instance, starts with no cameras. The Cameras collection keeps
 * tests that share that folder from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Allania.DeviceKit;
using Xunit;

namespace AllaniaBodyCamSync.Tests
{
    [Collection("Cameras")]
    public class DeviceKitTests : IDisposable
    {
        /// <summary>
        /// The folder that the camera stand-ins read (VisionCameraFolder in the tests' App.config).
        /// </summary>
        internal static readonly string Cameras = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VisionCameras");

        /// <summary>
        /// Each folder is named by the serial, and camera.ini holds a PoliceId and a Kind line.
        /// Each file has 200000 bytes whose pattern depends on the file name's length, so files
        /// with names of different length hold different bytes.
        /// </summary>
        internal static string PlugCamera(string serial, string policeId, string kind, params string[] files)
        {
            var folder = Path.Combine(Cameras, serial);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "camera.ini"), "PoliceId=" + policeId + "\nKind=" + kind + "\n");
            foreach (var file in files)
            {
                File.WriteAllBytes(Path.Combine(folder, file), Enumerable.Range(0, 200000).Select(i => (byte)(i * 7 + file.Length)).ToArray());
            }
            return folder;
        }

        public DeviceKitTests()
        {
            if (Directory.Exists(Cameras))
            {
                Directory.Delete(Cameras, true);
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(Cameras))
            {
                Directory.Delete(Cameras, true);
            }
        }

        [Fact]
        public void A_scan_lists_the_cameras_with_their_ids_and_raises_the_events()
        {
            PlugCamera("123456", "B4711", "Vision");
            var fenix = PlugCamera("F1234", "B0815", "Fenix");
            var manager = new VisionManager();
            var inserted = new List<VisionDevice>();
            var removed = new List<VisionDevice>();
            manager.DeviceInserted += (s, e) => inserted.Add((VisionDevice)s);
            manager.DeviceRemoved += (s, e) => removed.Add((VisionDevice)s);

            manager.ScanDevices();
            // The expected order is 123456 then F1234; Kind=Vision gives IsVisionDevice true and
            // Kind=Fenix false.
            Assert.Equal(new[] { "123456", "F1234" }, manager.Devices.Select(d => d.SerialId));
            Assert.Equal(new[] { "B4711", "B0815" }, manager.Devices.Select(d => d.PoliceId));
            Assert.Equal(new[] { true, false }, manager.Devices.Select(d => d.IsVisionDevice));
            // Each DeviceInserted event passes the device as sender, and the first scan raises one
            // per camera in the same order as Devices.
            Assert.Equal(manager.Devices, inserted);

            Directory.Delete(fenix, true);
            // After a folder is deleted, a rescan raises DeviceRemoved for that camera only and
            // does not raise DeviceInserted again for the one still present, so the count stays at
            // 2.
            manager.ScanDevices();
            Assert.Equal("123456", manager.Devices.Single().SerialId);
            Assert.Equal("F1234", removed.Single().SerialId);
            Assert.Equal(2, inserted.Count);
        }

        [Fact]
        public void Importing_a_file_reports_progress_and_writes_the_same_bytes()
        {
            var folder = PlugCamera("654321", "B1", "Vision", "CLIP0001.MP4");
            var manager = new VisionManager();
            manager.ScanDevices();
            var file = manager.Devices.Single().Files.Single();
            var progress = new List<ulong>();
            // CurrentLength is the number of bytes copied so far.
            file.ImportProgress += (s, e) => progress.Add(e.CurrentLength);
            var target = Path.Combine(Cameras, "imported.MP4");

            file.ImportFile(target);

            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "CLIP0001.MP4")), File.ReadAllBytes(target));
            // A 200000-byte file must give more than one report, never decreasing and ending at
            // the full Length.
            Assert.True(progress.Count > 1);
            Assert.Equal(file.Length, progress.Last());
            Assert.Equal(progress.OrderBy(p => p), progress);
        }

        [Fact]
        public void A_file_gives_its_name_size_and_times()
        {
            var folder = PlugCamera("111111", "B2", "Vision", "PICT0001.JPG");
            var path = Path.Combine(folder, "PICT0001.JPG");
            // LastUpdateTime is expected one second before this write time, 12:00:06, while the
            // access time set below comes back unchanged.
            File.SetLastWriteTime(path, new DateTime(2025, 1, 1, 12, 0, 7));
            File.SetLastAccessTime(path, new DateTime(2024, 12, 31, 23, 59, 58));
            var manager = new VisionManager();
            manager.ScanDevices();
            var file = manager.Devices.Single().Files.Single();
            Assert.Equal("PICT0001.JPG", file.Name);
            Assert.Equal(200000UL, file.Length);
            // ToString gives the name and size in whole kilobytes: 200000 / 1024 = 195.3, shown as
            // 195KB.
            Assert.Equal("PICT0001.JPG - (195KB)", file.ToString());
            Assert.Equal(new DateTime(2025, 1, 1, 12, 0, 6), file.LastUpdateTime);
            Assert.Equal(new DateTime(2024, 12, 31, 23, 59, 58), file.LastAccessTime);
            // Each file keeps a reference to the same VisionDevice instance that lists it.
            Assert.Same(manager.Devices.Single(), file.Device);
        }

        [Fact]
        public void Device_change_messages_give_the_drive_mounted_or_dismounted_and_scan_for_cameras()
        {
            var manager = new VisionManager();
            var mounted = new List<string>();
            var dismounted = new List<string>();
            var inserted = new List<VisionDevice>();
            manager.DeviceMounted += (s, e) => mounted.Add(e.Drive);
            manager.DeviceDismounted += (s, e) => dismounted.Add(e.Drive);
            manager.DeviceInserted += (s, e) => inserted.Add((VisionDevice)s);

            // Each call passes an event code, a device type and a unit mask. Bit n of the mask
            // names drive letter A plus n, so 1 << 4 is E:\ and 1 << 5 is F:\. The third call,
            // with device type 5, must report nothing. No camera folder exists yet, so inserted
            // stays empty.
            Send(manager, 0x8000, 2, 1 << 4);
            Send(manager, 0x8004, 2, 1 << 5);
            Send(manager, 0x8000, 5, 1 << 6);
            Assert.Empty(inserted);
            PlugCamera("222222", "B3", "Vision");
            // Only this later message finds the camera written in between, so a message with this
            // code makes the manager scan for cameras.
            Send(manager, 0x0007, 0, 0);

            Assert.Equal(new[] { "E:\\" }, mounted);
            Assert.Equal(new[] { "F:\\" }, dismounted);
            Assert.Equal("222222", inserted.Single().SerialId);
        }

        private static void Send(VisionManager manager, int eventType, int deviceType, int unitMask)
        {
            // Five 32-bit ints fill exactly the 20 bytes allocated below; the second holds the
            // device type and the fourth the unit mask.
            var volume = new[] { 18, deviceType, 0, unitMask, 0 };
            var lParam = Marshal.AllocHGlobal(20);
            try
            {
                Marshal.Copy(volume, 0, lParam, volume.Length);
                // Calls the detector's handler directly, with the event code as wParam and the
                // block as lParam, so no window or real device is needed.
                manager._detector.OnDeviceChange(Message.Create(IntPtr.Zero, 0x0219, (IntPtr)eventType, lParam));
            }
            finally
            {
                // Freed in finally, so the unmanaged block is released even when the handler
                // throws; the handler must not keep lParam after it returns.
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
