/*
 * Runs StorageEngine.WriteDeviceFilesAsync against a camera folder and a storage drive made under
 * a unique temp root. It checks the copied bytes, progress counters, duplicate and missing-file
 * counts, the per-device log and the static disconnected flag. The license tests run
 * LicenseControlEngines against a local license service and against licence files that are missing
 * or unreadable. The Settings collection keeps these from running alongside other tests that
 * change StorageDrive or BufferSize.
 */
using System;
using System.IO;
using System.Linq;
using Allania.BodyCam.Sync.Engines.LicenseControl;
using Allania.BodyCam.Sync.Extensions.Storage;
using Allania.BodyCam.Sync.ViewModels;
using LicenseServiceStandIn;
using Xunit;

namespace AllaniaBodyCamSync.Tests
{
    [Collection("Settings")]
    public class StorageEngineTests : IDisposable
    {
        /// <summary>
        /// One root per test instance holds both the camera and the storage folder, so Dispose
        /// removes everything the copy wrote except the log.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _camera;

        public StorageEngineTests()
        {
            _camera = Path.Combine(_root, "camera");
            Directory.CreateDirectory(Path.Combine(_camera, "DCIM", "100MEDIA"));
            // The trailing separator is needed because the engine appends a relative folder to
            // this value, as the storage path test shows.
            Settings.Set("StorageDrive", Path.Combine(_root, "storage") + Path.DirectorySeparatorChar);
            // With 1 MB blocks, a file of 3 MB + 5 bytes takes four reads.
            Settings.Set("BufferSize", "1 MB");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string CameraFile(string relative, int length)
        {
            var path = Path.Combine(_camera, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte)(i % 251)).ToArray());
            return path;
        }

        private TestDevice Device(params string[] files)
        {
            // A random six-character id gives each test its own log file and storage folder.
            var device = new TestDevice { DeviceDrive = _camera, DeviceId = Guid.NewGuid().ToString("N").Substring(0, 6), BadgeId = "B4711" };
            device.DeviceFileStatisticsModel.DeviceFiles = files;
            // Only files that exist count toward the total, so a missing file does not raise it.
            device.DeviceFileStatisticsModel.DeviceTotalFileSize = files.Where(File.Exists).Sum(f => new FileInfo(f).Length);
            return device;
        }

        private static string DeviceLog(IDeviceFileViewModel device)
        {
            // Logs are kept per device under the common application data folder and named by
            // device id.
            return File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Allania", "Allania Device File Export Tool", "Logs", device.DeviceId + ".log"));
        }

        [Fact]
        public void The_files_are_copied_in_blocks_to_the_device_folder_with_progress()
        {
            var clip = CameraFile(@"DCIM/100MEDIA/CLIP0001.MP4", 3 * 1024 * 1024 + 5);
            var picture = CameraFile(@"DCIM/100MEDIA/PICT0001.JPG", 1000);
            var device = Device(clip, picture);

            // Result blocks until the copy ends, and the task yields the same device object.
            var result = StorageEngine.WriteDeviceFilesAsync(device).Result;

            Assert.Same(device, result);
            Assert.False(StorageEngine.disconnected);
            // Files go to storage\BODYCAM_FILES\<badge>\<device id>\ plus a timestamp folder,
            // flat, without the camera's DCIM subfolders.
            Assert.StartsWith(Path.Combine(_root, "storage") + Path.DirectorySeparatorChar + @"BODYCAM_FILES\B4711\" + device.DeviceId + @"\", device.DeviceFileStatisticsModel.LocalStorage);
            foreach (var file in new[] { clip, picture })
            {
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(device.DeviceFileStatisticsModel.LocalStorage + @"\" + Path.GetFileName(file)));
            }
            // The 3 MB + 5 byte clip takes four 1 MB blocks and the picture one more, so at least
            // five status updates, never decreasing and ending at 100.
            Assert.True(device.TransitStatuses.Count >= 5);
            Assert.Equal(device.TransitStatuses.OrderBy(s => s), device.TransitStatuses);
            Assert.Equal(100, device.DeviceFilesTransitStatus);
            // Total bytes are 3 × 1048576 + 5 + 1000 = 3146733, and total progression counts
            // files, here 2.
            Assert.Equal(3 * 1024 * 1024 + 1005, device.DeviceTotalTransitProgression);
            Assert.Equal(2, device.DeviceTotalProgression);
            Assert.Equal(0, device.DuplicateFileErrorCount + device.UnknownErrorCount);
        }

        [Fact]
        public void A_name_already_copied_is_a_duplicate_and_a_missing_file_an_unknown_error()
        {
            var first = CameraFile(@"DCIM/100MEDIA/CLIP0001.MP4", 100);
            // Same name in another folder: only the first copy is kept, as its 100-byte content
            // shows.
            var second = CameraFile(@"DCIM/101MEDIA/CLIP0001.MP4", 200);
            var missing = Path.Combine(_camera, "DCIM", "100MEDIA", "CLIP0009.MP4");
            var device = Device(first, second, missing);

            StorageEngine.WriteDeviceFilesAsync(device).Wait();

            Assert.Equal(1, device.DuplicateFileErrorCount);
            Assert.Equal(1, device.UnknownErrorCount);
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(device.DeviceFileStatisticsModel.LocalStorage + @"\CLIP0001.MP4"));
            // The missing file counts as an unknown error, is named in the log and leaves no file
            // behind.
            Assert.False(File.Exists(device.DeviceFileStatisticsModel.LocalStorage + @"\CLIP0009.MP4"));
            var log = DeviceLog(device);
            Assert.Contains("Duplicate file CLIP0001.MP4", log);
            Assert.Contains("CLIP0009.MP4", log);
        }

        [Fact]
        public void A_camera_unplugged_during_the_copy_sets_disconnected_until_the_next_copy()
        {
            var gone = Device(CameraFile(@"DCIM/100MEDIA/CLIP0001.MP4", 100), CameraFile(@"DCIM/100MEDIA/CLIP0002.MP4", 100));
            // Deleting the camera before the copy makes every source read fail, as for an
            // unplugged camera.
            Directory.Delete(_camera, true);

            StorageEngine.WriteDeviceFilesAsync(gone).Wait();

            // The flag is static and shared across devices; this failure counts as neither an
            // unknown error nor progress.
            Assert.True(StorageEngine.disconnected);
            Assert.Equal(0, gone.UnknownErrorCount);
            Assert.Equal(0, gone.DeviceTotalProgression);
            Assert.Contains("disconnected", DeviceLog(gone));

            StorageEngine.WriteDeviceFilesAsync(Device(CameraFile(@"DCIM/100MEDIA/CLIP0001.MP4", 100))).Wait();
            // A later copy that succeeds clears the flag.
            Assert.False(StorageEngine.disconnected);
        }
    }

    public class LicenseTests
    {
        [Fact]
        public void Activation_is_refused_by_the_licence_service()
        {
            // A local license service on port 5081; Stop in finally frees the port even when an
            // assertion fails.
            var service = new LicenseService("http://127.0.0.1:5081/");
            service.Start();
            try
            {
                var request = new LicenseSendInformationViewModel();
                request.SendLicenseData.Email = "officer@example.org";
                request.SendLicenseData.LicenseCode = "CODE";
                request.SendLicenseData.LicenseKey = "KEY";
                request.SendLicenseData.SoftwareType = "BODYCAM_SYNC";
                // The text of the address GetIP returns is sent with the request.
                request.SendLicenseData.IpAddress = StorageEngine.GetIP().ToString();

                var reply = LicenseControlEngines.PostDataApi(request.SendLicenseData, "http://127.0.0.1:5081/api/licenses/activate").Result;

                // The refused activation returns ValReturnApi.NotFound's value as plain text,
                // which is not a JSON object.
                Assert.Equal(ValReturnApi.NotFound.Value, reply);
                Assert.False(LicenseControlEngines.IsValidJson(reply));
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void No_licence_file_or_one_that_does_not_read_gives_no_licence()
        {
            // The test expects no licence file on the machine, so GetLicenseFile yields null.
            Assert.Null(LicenseControlEngines.GetLicenseFile());
            Assert.Null(LicenseControlEngines.GetLicenseInformation(null));
            // A null path, a path to no file and a file with unreadable content all give null
            // rather than throwing.
            Assert.Null(LicenseControlEngines.GetLicenseInformation(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic")));
            var garbage = Path.GetTempFileName();
            File.WriteAllText(garbage, "not a licence {");
            Assert.Null(LicenseControlEngines.GetLicenseInformation(garbage));
            File.Delete(garbage);
        }

        [Fact]
        public void A_past_or_missing_expiry_date_gives_a_status_instead_of_a_date()
        {
            // A date in the past gives "Expired"; null or text that is not a date gives "Unknown".
            Assert.Equal("Expired", LicenseControlEngines.DurationExpiryDate("2020-01-31"));
            Assert.Equal("Unknown", LicenseControlEngines.DurationExpiryDate(null));
            Assert.Equal("Unknown", LicenseControlEngines.DurationExpiryDate("soon"));
        }

        [Fact]
        public void Only_a_json_object_counts_as_a_licence_reply()
        {
            Assert.True(LicenseControlEngines.IsValidJson("{\"licenseCode\":\"CODE\"}"));
            // A JSON array or plain text such as "InActive" is rejected; only a JSON object
            // passes.
            Assert.False(LicenseControlEngines.IsValidJson("[1,2]"));
            Assert.False(LicenseControlEngines.IsValidJson("InActive"));
        }
    }
}
