/*
 * Covers the program's static engines one at a time. MetaDataEngine reads a category file, and the
 * three GPSEngine parsers turn camera GPS logs into time-offset points within a window.
 * HideVolumeEngine parses diskpart output and writes media files. The tests also cover
 * ObservableImmutableList, decryption of settings, and FileSystemEngine's storage path and buffer
 * size. The second class joins the Settings collection because it writes global settings that
 * other classes read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Allania.BodyCam.Sync;
using Allania.BodyCam.Sync.Engines.FileSystem;
using Allania.BodyCam.Sync.Engines.GPS;
using Allania.BodyCam.Sync.Engines.HideVolume;
using Allania.BodyCam.Sync.Engines.MetaData;
using Allania.BodyCam.Sync.Engines.Security;
using Allania.BodyCam.Sync.Engines.Utils;
using Allania.BodyCam.Sync.Models;
using Xunit;

namespace AllaniaBodyCamSync.Tests
{
    public class ProgramEngineTests
    {
        /// <summary>
        /// The window used by all GPS tests: points before 12:00:00 or after 12:30:00 are dropped,
        /// and each kept point is shown as its offset from Start.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2025, 1, 1, 12, 0, 0);
        private static readonly DateTime End = new DateTime(2025, 1, 1, 12, 30, 0);

        [Fact]
        public void MetaData_gives_each_listed_file_its_category_up_to_the_count()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".TXT");
            // The blank line is skipped rather than counted, so a count of 3 stops at CLIP0003 and
            // CLIP0004 is never returned.
            File.WriteAllText(file, "CLIP0001.MP4,Hit and Run - With Injuries\nCLIP0002.MP4,burglary\n\nCLIP0003.MP4,Unheard of\nCLIP0004.MP4,Arson\n");
            var device = new TestDevice();
            device.DeviceFileStatisticsModel.DeviceMetaDataFiles = new[] { file };

            var metaData = MetaDataEngine.ParseMetaData(device, 3);

            Assert.Equal(new[] { "CLIP0001.MP4", "CLIP0002.MP4", "CLIP0003.MP4" }, metaData.Select(m => m.FileName));
            // Matching ignores case ("burglary" gives Burglary), and text with no match such as
            // "Unheard of" falls back to classification.Category.
            Assert.Equal(new[] { classification.HitandRunWithInjuries, classification.Burglary, classification.Category }, metaData.Select(m => m.Classification).ToArray());
            File.Delete(file);
        }

        [Fact]
        public void ThirdEye_and_Vision_GPS_keeps_points_in_the_window_with_their_hemisphere_signs()
        {
            // Lines end in either \r\n or \n. Each line holds a date, a time and two coordinates.
            // The hemisphere letter, not the position, decides the axis: N and E are positive, S
            // and W negative. Lines outside the window, without a fix, or with an impossible date
            // such as month 13 are dropped.
            var points = GPSEngine.ParseGPSData(
                "2025-01-01 12:00:10 N25.123456 W080.654321\r\n2025-01-01 13:00:00 N25.1 E080.2\n2025-01-01 12:01:20 S33.5 E151.2\nno fix\n2025-13-01 12:01:30 N1.0 E1.0\n2025-01-01 12:02:00 W070.1 N10.5\n2025-01-01 12:03:00 W058.381592 S34.603722",
                Start, End);
            // Each point is a quoted pair of the offset and an escaped, quoted
            // (longitude,latitude) pair. Digits are kept as written, so W080.654321 becomes
            // -080.654321 with its leading zero.
            Assert.Equal(new[]
            {
                "\"(00:00:10,\\\"(-080.654321,25.123456)\\\")\"",
                "\"(00:01:20,\\\"(151.2,-33.5)\\\")\"",
                "\"(00:02:00,\\\"(-070.1,10.5)\\\")\"",
                "\"(00:03:00,\\\"(-058.381592,-34.603722)\\\")\""
            }, points);
            // Empty input gives an empty result, not null.
            Assert.Empty(GPSEngine.ParseGPSData("", Start, End));
        }

        [Fact]
        public void Halo_GPS_keeps_points_in_the_window_and_drops_plus_signs()
        {
            // Fields are split on semicolons, and the output pair takes the third field then the
            // second, dropping a leading + and keeping a leading -. So 1;+121.5;+25.1 gives
            // (25.1,121.5). Records before Start, with an empty coordinate, an unreadable date or
            // too few fields are dropped.
            var points = GPSEngine.ParseHaloGPSData("1;+121.5;+25.1;2025-01-01 12:00:05\n2;-70.25;-33.4;2025-01-01 12:00:06\n3;+1.0;+2.0;2025-01-01 11:59:59\n4;;+25.1;2025-01-01 12:00:07\n5;+1.0;+2.0;not a date\nshort;line", Start, End);
            Assert.Equal(new[] { "\"(00:00:05,\\\"(25.1,121.5)\\\")\"", "\"(00:00:06,\\\"(-33.4,-70.25)\\\")\"" }, points);
        }

        [Fact]
        public void Fenix_GPS_keeps_one_point_a_second_in_the_window_with_hemisphere_signs()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The test pins en-US before parsing and restores the previous culture in finally, so
            // later tests on this thread keep theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // A second line in the same second, 12:00:07, is dropped, leaving the first.
                // Coordinates carry a trailing hemisphere letter and may come in either order, as
                // the last line shows.
                var points = GPSEngine.ParseFenixGPSData(
                    "01/01/2025 12:00:07  25.5N  80.25W\n01/01/2025 12:00:07  25.6N  80.26W\n01/01/2025 12:00:09  33.5S  151.2E\n13/45/2025 12:00:10  1.0N  1.0E\n01/01/2025 13:00:00  1.0N  1.0E\n01/01/2025 12:00:11  70.250000W 12.500000S",
                    Start, End);
                // Output is (longitude,latitude) with trailing zeros kept, so 70.250000W
                // 12.500000S gives (-70.250000,-12.500000).
                Assert.Equal(new[] { "\"(00:00:07,\\\"(-80.25,25.5)\\\")\"", "\"(00:00:09,\\\"(151.2,-33.5)\\\")\"", "\"(00:00:11,\\\"(-70.250000,-12.500000)\\\")\"" }, points);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Diskpart_output_gives_the_volume_number_of_a_removable_label()
        {
            // Volumes is a static list, replaced here so that whatever another test left in it
            // does not affect the lookups below.
            HideVolumeEngine.Volumes = new[]
            {
                new VolumeInfo { DriveLabel = "123456", DriveLetter = "E", DriveType = "2" },
                new VolumeInfo { DriveLabel = "DATA", DriveLetter = "D", DriveType = "3" },
                new VolumeInfo { DriveLabel = "654321", DriveLetter = "", DriveType = "2" }
            }.ToList();
            var output = string.Join("\r\n", new[]
            {
                "", "Microsoft DiskPart version 10.0.19041.964", "", "Copyright (C) Microsoft Corporation.", "On computer: PC", "",
                "  Volume ###  Ltr  Label        Fs     Type        Size     Status     Info",
                "  ----------  ---  -----------  -----  ----------  -------  ---------  --------",
                "  Volume 0     C                NTFS   Partition    237 GB  Healthy    Boot",
                "  Volume 1     D   DATA         NTFS   Partition    100 GB  Healthy",
                "  Volume 12    E   123456       FAT32  Removable     29 GB  Healthy",
                "  Volume 13        654321       FAT32  Removable     29 GB  Healthy    Hidden",
                "  Volume 2                      FAT32  Partition    100 MB  Healthy    System",
                ""
            });

            HideVolumeEngine.ParseData(output);

            // The volume number is read whole, so label 123456 gives 12 and not 1. The hidden
            // volume without a drive letter, 654321, is still found as 13.
            Assert.Equal("12", HideVolumeEngine.findVolumeNo("123456"));
            Assert.Equal("13", HideVolumeEngine.findVolumeNo("654321"));
            // A label that is not on a Removable line, or not listed at all, gives an empty string
            // rather than null.
            Assert.Equal("", HideVolumeEngine.findVolumeNo("DATA"));
            Assert.Equal("", HideVolumeEngine.findVolumeNo("H000001"));
        }

        [Fact]
        public void The_shared_list_enumerates_a_snapshot_while_it_is_changed_and_announces_changes()
        {
            var list = new ObservableImmutableList<VolumeInfo>();
            var changes = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => changes.Add(e.Action);
            list.Add(new VolumeInfo { GUID = "A" });
            list.Add(new VolumeInfo { GUID = "B" });

            var seen = new List<string>();
            // Enumeration walks a snapshot, so removing the current item inside the loop neither
            // throws nor skips B.
            foreach (var volume in list)
            {
                seen.Add(volume.GUID);
                list.RemoveAll(v => v.GUID == volume.GUID);
            }

            Assert.Equal(new[] { "A", "B" }, seen);
            Assert.Equal(0, list.Count);
            // RemoveAll returns the number removed; on the empty list that is 0, and no further
            // event is raised, since only four changes are recorded.
            Assert.Equal(0, list.RemoveAll(v => true));
            // Each Add is announced as Add, and each RemoveAll that removed something as Reset
            // rather than Remove.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, changes.ToArray());
        }

        [Fact]
        public void A_media_file_is_written_whole_and_a_failed_write_reaches_the_caller()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".JPG");
            HideVolumeEngine.WriteMediaFile(file, new byte[] { 1, 2, 3, 4 });
            // A second, shorter write replaces the file, so no byte of the first write remains.
            HideVolumeEngine.WriteMediaFile(file, new byte[] { 5, 6 });
            Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(file));
            File.Delete(file);
            // A path below a file cannot be created, and the error reaches the caller; ThrowsAny
            // also accepts subclasses such as DirectoryNotFoundException.
            Assert.ThrowsAny<IOException>(() => HideVolumeEngine.WriteMediaFile(Path.Combine(file, "missing", "x.JPG"), new byte[] { 1 }));
        }

        [Fact]
        public void Settings_are_decrypted_from_AesEncrypter_text()
        {
            var encrypted = AesEncrypter.EncryptUsingCBC("file-server-user");
            Assert.NotEqual("file-server-user", encrypted);
            // The round trip passes only if AesEncrypter and SecurityEngine use the same key and
            // IV.
            Assert.Equal("file-server-user", SecurityEngine.FromBase64Decrypted(encrypted));
            // Text that is not base64 throws instead of returning a value.
            Assert.ThrowsAny<Exception>(() => SecurityEngine.FromBase64Decrypted("not base64!"));
        }
    }

    [Collection("Settings")]
    public class StoragePathTests
    {
        [Fact]
        public void The_storage_folder_has_a_badge_level_only_for_a_badge()
        {
            // Ends with a separator so the relative path returned below can be appended by plain
            // concatenation.
            var drive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Settings.Set("StorageDrive", drive);
            var device = new TestDevice { DeviceId = "123456", BadgeId = "B4711" };

            var withBadge = FileSystemEngine.CheckLocalFileSystemStoragePath(device);
            device.BadgeId = "";
            var withoutBadge = FileSystemEngine.CheckLocalFileSystemStoragePath(device);

            // The result is relative to the drive: BODYCAM_FILES, the badge when set, the device
            // id, then a timestamp folder of the form yyyy-MM-dd_HH-mm-ss.
            Assert.Matches(@"^BODYCAM_FILES\\B4711\\123456\\\d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}$", withBadge);
            Assert.Matches(@"^BODYCAM_FILES\\123456\\\d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}$", withoutBadge);
            // Both folders exist afterwards, so the method creates the folder as well as returning
            // its name.
            Assert.True(Directory.Exists(drive + withBadge));
            Assert.True(Directory.Exists(drive + withoutBadge));
            Directory.Delete(drive, true);
        }

        [Fact]
        public void The_buffer_size_setting_gives_its_bytes_and_one_megabyte_otherwise()
        {
            Settings.Set("BufferSize", "4 MB");
            // "4 MB" gives 4 × 1024 × 1024 = 4194304 bytes; "64 KB" is not accepted and falls back
            // to 1 MB.
            Assert.Equal(4 * 1024 * 1024, FileSystemEngine.GetBufferSize());
            Settings.Set("BufferSize", "10 MB");
            Assert.Equal(10 * 1024 * 1024, FileSystemEngine.GetBufferSize());
            Settings.Set("BufferSize", "64 KB");
            Assert.Equal(1024 * 1024, FileSystemEngine.GetBufferSize());
            // Set back to 1 MB so later tests in the Settings collection read the same value.
            Settings.Set("BufferSize", "1 MB");
        }
    }
}
