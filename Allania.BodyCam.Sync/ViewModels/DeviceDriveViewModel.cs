/*
 * Finds connected body-camera storage volumes, accepts them by volume label, and builds a
 * DeviceFileViewModel for each accepted volume that holds media, with its file list, counts, total
 * size, GPS files and parsed metadata. One path starts from DriveInfo.GetDrives and also empties
 * the media folders of devices passed in as inactive; the other starts from a caller-supplied
 * VolumeInfo list and fills badge fields from a DeviceBadgeInfo list. Both paths filter through
 * IsAllaniaDrive, which chains the label predicates and raises a warning dialog on the WPF
 * dispatcher for removable volumes whose label is empty or unrecognized. GPSEngine and
 * MetaDataEngine receive the partly built view model, so the directory and file fields they work
 * from are set before they are called. A static Random supplies DeviceUid values, and a static
 * reader/writer lock wraps every add to a result list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Allania.BodyCam.Sync.Engines.GPS;
using Allania.BodyCam.Sync.Engines.MetaData;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.Control;
using Allania.BodyCam.Sync.Models;

namespace Allania.BodyCam.Sync.ViewModels
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state; the Random and the lock
    /// are shared by every caller.
    /// </summary>
    public class DeviceDriveViewModel
    {
        /// <summary>
        /// Shared generator for DeviceUid; values are random, not unique, so two view models from
        /// one scan can get the same DeviceUid.
        /// </summary>
        private static readonly Random _randUuId = new Random();

        /// <summary>
        /// Inclusive lower bound passed to Random.Next for DeviceUid.
        /// </summary>
        private static readonly int _randUuidLow = 500;

        /// <summary>
        /// Exclusive upper bound for Random.Next, so DeviceUid lies in 500..49999.
        /// </summary>
        private static readonly int _randUuidHigh = 50000;

        /// <summary>
        /// The CacheLock "Reader/Writer" lock.
        /// </summary>
        private static ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        /// <summary>
        ///     Returns the list of device file view models.
        /// </summary>
        internal static List<IDeviceFileViewModel> GetDeviceFileViewModels(List<IDeviceFileViewModel> devicesInactiveIgnore)
        {
            // Only volumes that pass every check below are added; a drive that is skipped or
            // throws leaves no entry.
            var deviceFileViewModels = new List<IDeviceFileViewModel>();
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get all allania device.");

            // The drive scan runs before the cleanup below, so drives whose root name matches an
            // inactive device's DeviceDrive are already left out of allaniaDrives.
            var allaniaDrives = GetAllaniaDeviceDrives(devicesInactiveIgnore);
            // This cleanup lies outside the per-drive try, so an IOException or
            // UnauthorizedAccessException from File.Delete ends the whole call before any drive is
            // scanned.
            if (devicesInactiveIgnore.Count > 0)
            {
                foreach (var deviceDrive in devicesInactiveIgnore)
                {
                    // The "*.*" pattern matches every entry, folders included, so a directory that
                    // holds only subfolders still passes this test even though GetFiles below then
                    // finds nothing to delete.
                    if (Directory.EnumerateFileSystemEntries(deviceDrive.DeviceFileStatisticsModel.DeviceFilesDirectory.FullName,
                        "*.*").Any())
                    {
                        // Directory.GetFiles without a search option lists only the top-level
                        // files, so subfolders and their contents are kept.
                        Array.ForEach(Directory.GetFiles(deviceDrive.DeviceFileStatisticsModel.DeviceFilesDirectory.FullName), File.Delete);
                    }
                }
            }

            // Only ArgumentNullException and InvalidOperationException are caught per drive, which
            // logs a warning and moves on; a FormatException from Int32.Parse or an IOException
            // escapes and ends the whole call.
            foreach (var device in allaniaDrives)
            {
                try
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get device meta-data");
                    // A Fenix label ("F" and digits) has no branch here and is left out.
                    if (Directory.Exists(device.Name + "DCIM\\100MEDIA") && !device.VolumeLabel.StartsWith("F"))
                    {
                        // The search walks the entire drive; Single throws
                        // InvalidOperationException when more than one folder is named 100MEDIA,
                        // and the catch below then skips this drive.
                        var dirMedia = device.RootDirectory.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "100MEDIA").Single();
                        var deviceMediaFiles = dirMedia.GetFiles();

                        // An empty 100MEDIA folder means the drive yields no view model at all.
                        if (deviceMediaFiles.LongCount() == 0)
                        {
                            continue;
                        }

                        // The count includes every file, but the size below and DeviceFiles drop
                        // some types: with 3 .MP4 files and 1 .dat, DeviceTotalFiles is 4, the
                        // size covers only the 3 .MP4 files, and DeviceFiles has 3 paths.
                        int deviceTotalFiles = deviceMediaFiles.Count();

                        // EndsWith here is case-sensitive, so a file ending in lower-case ".txt"
                        // still counts toward the size.
                        long deviceTotalFileSize = dirMedia.EnumerateFiles()
                                .Where(fi => !fi.Name.EndsWith(".dat"))
                                .Where(fi => !fi.Name.EndsWith(".TXT"))
                                .Sum(fs => fs.Length);

                        // DriveInfo.Name has the form "E:\"; this is the value
                        // GetAllaniaDeviceDrives later compares against to drop inactive devices.
                        var deviceFile = new DeviceFileViewModel
                        {
                            DeviceDrive = device.Name,
                            DeviceUid = _randUuId.Next(_randUuidLow, _randUuidHigh),
                            DeviceFileStatisticsModel = new DeviceFileStatsModel()
                        };

                        if (device.VolumeLabel.StartsWith("IDG"))
                        {
                            // Substring(2) keeps everything from the third character: label
                            // "IDG123" gives DeviceId "G123".
                            deviceFile.DeviceId = device.VolumeLabel.Substring(2);
                            // Substring(3) drops "IDG": "IDG123" gives 123. A tail that is empty
                            // or not all digits makes Int32.Parse throw FormatException, which is
                            // not caught here.
                            deviceFile.DeviceHashId = Int32.Parse(device.VolumeLabel.Substring(3));

                            // FirstOrDefault lets a drive without a GPSLog folder through with no
                            // GPS data; if there are several, the first one enumerated is used.
                            var dirMediaGPS = device.RootDirectory.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "GPSLog").FirstOrDefault();
                            if (dirMediaGPS != null)
                            {
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFilesDirectory = dirMediaGPS;
                                var dirMediaFilesGPSEnum = dirMediaGPS.GetFiles();
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFiles =
                                    dirMediaFilesGPSEnum.Select(f => f.FullName).Where(f => !f.EndsWith(".dat")).ToArray();
                                // GetGPSRawData receives deviceFile only after the GPS directory
                                // and file list are stored on it.
                                deviceFile.DeviceFileStatisticsModel.GPSRawData = GPSEngine.GetGPSRawData(deviceFile);
                            }
                        }
                        else if (device.VolumeLabel.StartsWith("H"))
                        {
                            // Substring(0) is the whole label: "H123456" stays "H123456", while
                            // the hash below parses "123456" to 123456.
                            deviceFile.DeviceId = device.VolumeLabel.Substring(0);
                            deviceFile.DeviceHashId = Int32.Parse(device.VolumeLabel.Substring(1));

                            // For this label the GPS files live in the 100MEDIA folder itself; the
                            // filter below keeps whatever is not .MP4 or .JPG.
                            var dirMediaGPS = device.RootDirectory.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "100MEDIA").FirstOrDefault();
                            if (dirMediaGPS != null)
                            {
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFilesDirectory = dirMediaGPS;
                                var dirMediaFilesGPSEnum = dirMediaGPS.GetFiles();
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFiles =
                                    dirMediaFilesGPSEnum.Select(f => f.FullName).Where(f => !f.EndsWith(".MP4")).Where(f => !f.EndsWith(".JPG")).ToArray();
                                deviceFile.DeviceFileStatisticsModel.GPSRawData = GPSEngine.GetGPSRawData(deviceFile);
                            }
                        }
                        else
                        {
                            // Labels reaching this branch must be all digits, as "123456" gives
                            // 123456; any other label makes Int32.Parse throw FormatException,
                            // which escapes the loop.
                            deviceFile.DeviceId = device.VolumeLabel;
                            deviceFile.DeviceHashId = Int32.Parse(device.VolumeLabel);
                        }

                        // Existence is checked at the drive root, but Single below searches the
                        // whole drive, so a second folder named METADATAINFO anywhere throws
                        // InvalidOperationException and the drive is skipped.
                        if (Directory.Exists(device.Name + "METADATAINFO"))
                        {
                            var dirMediaMetaData = device.RootDirectory.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "METADATAINFO").Single();

                            var dirMediaFilesMetaDataEnum = dirMediaMetaData.GetFiles();
                            if (dirMediaFilesMetaDataEnum.LongCount() != 0)
                            {
                                // ParseMetaData receives the media count without .dat and .TXT
                                // files, the same exclusions used for the size.
                                int deviceCountMediaFiles = dirMedia.EnumerateFiles()
                                    .Where(fi => !fi.Name.EndsWith(".dat"))
                                    .Where(fi => !fi.Name.EndsWith(".TXT"))
                                    .Count();
                                // Metadata is parsed only when METADATAINFO holds exactly one
                                // file; with two or more files, MetaData stays unset.
                                if (dirMediaFilesMetaDataEnum.Count() == 1)
                                {
                                    // The ".TXT" test is case-sensitive, so a single file with
                                    // another ending leaves an empty array, yet ParseMetaData is
                                    // still called.
                                    deviceFile.DeviceFileStatisticsModel.DeviceMetaDataFiles =
                                        dirMediaFilesMetaDataEnum.Select(f => f.FullName).Where(f => f.EndsWith(".TXT")).ToArray();
                                    deviceFile.DeviceFileStatisticsModel.MetaData = MetaDataEngine.ParseMetaData(deviceFile, deviceCountMediaFiles);
                                }
                            }
                        }

                        deviceFile.DeviceActiveStatus = true;
                        // The last filter has no dot, so it drops lower-case ".txt" files and any
                        // name ending in "txt"; DeviceTotalFiles above still counts them.
                        deviceFile.DeviceFileStatisticsModel.DeviceFiles =
                            deviceMediaFiles
                            .Select(f => f.FullName)
                            .Where(f => !f.EndsWith(".dat"))
                            .Where(f => !f.EndsWith(".TXT"))
                            .Where(f => !f.EndsWith("txt"))
                            .ToArray();
                        deviceFile.DeviceFileStatisticsModel.DeviceFilesDirectory = dirMedia;
                        deviceFile.DeviceFileStatisticsModel.DeviceTotalFiles = deviceTotalFiles;
                        deviceFile.DeviceFileStatisticsModel.DeviceTotalFileSize = deviceTotalFileSize;
                        // Checksums start as an empty dictionary for each new view model.
                        deviceFile.DeviceFileStatisticsModel.DeviceFileToCheckSums = new Dictionary<string, byte[]>();

                        cacheLock.EnterWriteLock();
                        deviceFileViewModels.Add(deviceFile);
                        cacheLock.ExitWriteLock();
                    }
                }
                catch (ArgumentNullException ex)
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                    Trace.WriteLine(ex.Message);
                }
                catch (InvalidOperationException ex)
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                    Trace.WriteLine(ex.Message);
                }
            }
            // The list holds one entry per drive that passed, in drive enumeration order.
            return deviceFileViewModels;
        }

        /// <summary>
        ///     Returns the list of device file view models.
        /// </summary>
        internal static List<IDeviceFileViewModel> GetDeviceFileViewModels(ObservableImmutableList<VolumeInfo> driveList, ObservableImmutableList<DeviceBadgeInfo> deviceBadgeListInfos)
        {
            // Each volume in the second pass may add more than one entry, since the capture,
            // 100MEDIA and Fenix checks run one after another on the same volume.
            var deviceFileViewModels = new List<IDeviceFileViewModel>();
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get all allania device.");

            // Volumes come from the caller's list, not from DriveInfo, and are checked by label
            // only.
            var allaniaDrives = GetAllaniaDeviceDrives(driveList);
            // A continue in any of the three checks below also skips the checks that follow it for
            // the same volume.
            foreach (var device in allaniaDrives)
            {
                try
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "check if capture camera");
                    // The capture check looks for a "pic" or "record" folder at the root of the
                    // drive letter.
                    if (Directory.Exists(device.DriveLetter + ":\\pic") || Directory.Exists(device.DriveLetter + ":\\record"))
                    {

                        // This check works from the drive letter, while the 100MEDIA and metadata
                        // checks below work from the volume GUID path.
                        var devices_root = new DirectoryInfo(device.DriveLetter + @":\");
                        // The search is recursive, so a "pic" or "record" folder at any depth is
                        // gathered, not only the ones at the root.
                        var dirs = devices_root.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "pic" || dir.Name == "record");
                        if (dirs != null)
                        {
                            List<FileInfo> deviceMediaFiles = new List<FileInfo>();
                            long deviceTotalFileSize = 0;
                            int deviceTotalFiles = 0;
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "get capture camera media file list");

                            foreach (var dir in dirs)
                            {

                                if (dir.Name == "record")
                                {
                                    // Only files inside subfolders of "record" are collected;
                                    // files lying directly in "record" are ignored.
                                    foreach (var monthDir in dir.GetDirectories())
                                    {
                                        // Files of 0 or 1 byte are left out of both the list and
                                        // the count.
                                        foreach (var mediaFile in monthDir.GetFiles("*.avi", SearchOption.AllDirectories).Where(f => f.Length > 1))
                                        {
                                            deviceMediaFiles.Add(mediaFile);
                                            deviceTotalFiles++;
                                        }

                                        // The size adds only the top-level files of each
                                        // subfolder, of any type except thumbnails and "idx"
                                        // names: a folder with a.avi of 1000 bytes and b.log of 10
                                        // bytes gives count 1 and size 1010, and an .avi in a
                                        // deeper folder is counted but not sized.
                                        deviceTotalFileSize += monthDir.EnumerateFiles()
                                        .Where(fi => !fi.Name.EndsWith(".thumbnail"))
                                        .Where(fi => !fi.Name.StartsWith("idx"))
                                        .Sum(fs => fs.Length);
                                    }
                                }
                                else if (dir.Name == "pic")
                                {
                                    // Same walk as for "record", collecting .jpg files instead of
                                    // .avi.
                                    foreach (var monthDir in dir.GetDirectories())
                                    {
                                        foreach (var mediaFile in monthDir.GetFiles("*.jpg", SearchOption.AllDirectories).Where(f => f.Length > 1))
                                        {
                                            deviceMediaFiles.Add(mediaFile);
                                            deviceTotalFiles++;
                                        }

                                        deviceTotalFileSize += monthDir.EnumerateFiles()
                                        .Where(fi => !fi.Name.EndsWith(".thumbnail"))
                                        .Where(fi => !fi.Name.StartsWith("idx"))
                                        .Sum(fs => fs.Length);
                                    }
                                }
                            }
                            // A capture layout with no media ends the work on this volume, so the
                            // 100MEDIA and Fenix checks are not reached for it.
                            if (deviceTotalFiles == 0)
                            {
                                continue;
                            }
                            var deviceFile = new DeviceFileViewModel
                            {
                                DeviceDrive = device.DriveLetter + @":\",
                                DeviceUid = _randUuId.Next(_randUuidLow, _randUuidHigh),
                                DeviceFileStatisticsModel = new DeviceFileStatsModel()
                            };

                            deviceFile.DeviceId = device.DriveLabel.Substring(0);
                            // The first character is dropped before parsing: "C123456" gives
                            // 123456; a non-numeric tail throws FormatException, which escapes the
                            // method.
                            deviceFile.DeviceHashId = Int32.Parse(device.DriveLabel.Substring(1));
                            deviceFile.DeviceIdOriginal = device.DriveLabel;
                            deviceFile.DeviceActiveStatus = true;
                            // The entries are full paths, so the "idx" test looks at the start of
                            // the path, not at the file name.
                            deviceFile.DeviceFileStatisticsModel.DeviceFiles =
                                deviceMediaFiles
                                .Select(f => f.FullName)
                                .Where(f => !f.EndsWith(".thumbnail"))
                                .Where(f => !f.StartsWith("idx"))
                                .ToArray();
                            // DeviceFilesDirectory is the drive root here, not a media folder; the
                            // inactive cleanup in the first overload deletes the top-level files
                            // of this directory.
                            deviceFile.DeviceFileStatisticsModel.DeviceFilesDirectory = devices_root;
                            deviceFile.DeviceFileStatisticsModel.DeviceTotalFiles = deviceTotalFiles;
                            deviceFile.DeviceFileStatisticsModel.DeviceTotalFileSize = deviceTotalFileSize;
                            deviceFile.DeviceFileStatisticsModel.DeviceFileToCheckSums = new Dictionary<string, byte[]>();

                            cacheLock.EnterWriteLock();
                            deviceFileViewModels.Add(deviceFile);
                            cacheLock.ExitWriteLock();
                        }
                    }

                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "check if third-eye, vision and halo camera");
                    // The volume path has "?" replaced with ".", turning a path such as
                    // \\?\Volume{...}\ into \\.\Volume{...}\ before it is handed to
                    // Directory.Exists. The replacement is done on every use of the GUID, so all
                    // of them need to stay the same. A Fenix label is left to the Fenix check
                    // below, even when its DCIM holds a 100MEDIA folder.
                    if (Directory.Exists(device.GUID.Replace("?", ".") + "DCIM\\100MEDIA") && !device.DriveLabel.StartsWith("F"))
                    {
                        // The badge is matched by DeviceId equal to the drive label; with no match
                        // the badge fields below become empty strings.
                        DeviceBadgeInfo deviceBadge = deviceBadgeListInfos.Where(db => db.DeviceId == device.DriveLabel).FirstOrDefault();

                        // Paths are built from the volume GUID with "?" changed to ".", so the
                        // volume is reached without a drive letter.
                        var dirs = new DirectoryInfo(device.GUID.Replace("?", "."));
                        // Single throws InvalidOperationException on several 100MEDIA folders; the
                        // catch then ends this volume's work, so the Fenix check is skipped too.
                        var dirMedia = dirs.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "100MEDIA").Single();
                        var deviceMediaFiles = dirMedia.GetFiles();

                        if (deviceMediaFiles.LongCount() == 0)
                        {
                            continue;
                        }

                        // As in the first overload, the count includes .dat and .TXT files that
                        // the size and DeviceFiles leave out.
                        int deviceTotalFiles = deviceMediaFiles.Count();

                        long deviceTotalFileSize = dirMedia.EnumerateFiles()
                                .Where(fi => !fi.Name.EndsWith(".dat"))
                                .Where(fi => !fi.Name.EndsWith(".TXT"))
                                .Sum(fs => fs.Length);

                        var deviceFile = new DeviceFileViewModel
                        {
                            DeviceDrive = device.GUID,
                            DeviceUid = _randUuId.Next(_randUuidLow, _randUuidHigh),
                            DeviceFileStatisticsModel = new DeviceFileStatsModel(),
                            FirmwareDeviceId = deviceBadge == null ? "" : deviceBadge.DeviceId,
                            BadgeId = deviceBadge == null ? "" : deviceBadge.BadgeId,
                            MountedBeforeApplication = deviceBadge == null ? "" : deviceBadge.MountedBeforeApplication
                        };

                        if (device.DriveLabel.StartsWith("IDG"))
                        {
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "The device is ThirdEye");

                            // For label "IDG123": DeviceId "G123", hash 123, and DeviceIdOriginal
                            // keeps "IDG123".
                            deviceFile.DeviceId = device.DriveLabel.Substring(2);
                            deviceFile.DeviceHashId = Int32.Parse(device.DriveLabel.Substring(3));
                            deviceFile.DeviceIdOriginal = device.DriveLabel;

                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Collect GPSLog files for ThirdEye");
                            var dirMediaGPS = dirs.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "GPSLog").FirstOrDefault();
                            if (dirMediaGPS != null)
                            {
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFilesDirectory = dirMediaGPS;
                                var dirMediaFilesGPSEnum = dirMediaGPS.GetFiles();
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFiles =
                                    dirMediaFilesGPSEnum.Select(f => f.FullName).Where(f => !f.EndsWith(".dat")).ToArray();
                                deviceFile.DeviceFileStatisticsModel.GPSRawData = GPSEngine.GetGPSRawData(deviceFile);
                            }
                        }
                        else if (device.DriveLabel.StartsWith("H"))
                        {
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "The device is Halo ");

                            deviceFile.DeviceId = device.DriveLabel.Substring(0);
                            deviceFile.DeviceHashId = Int32.Parse(device.DriveLabel.Substring(1));
                            deviceFile.DeviceIdOriginal = device.DriveLabel;
                            // As in the first overload, the 100MEDIA folder doubles as the GPS
                            // folder for these labels.
                            var dirMediaGPS = dirs.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "100MEDIA").FirstOrDefault();
                            if (dirMediaGPS != null)
                            {
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFilesDirectory = dirMediaGPS;
                                var dirMediaFilesGPSEnum = dirMediaGPS.GetFiles();
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFiles =
                                    dirMediaFilesGPSEnum.Select(f => f.FullName).Where(f => !f.EndsWith(".MP4")).Where(f => !f.EndsWith(".JPG")).ToArray();
                                deviceFile.DeviceFileStatisticsModel.GPSRawData = GPSEngine.GetGPSRawData(deviceFile);
                            }
                        }
                        // default assume vision
                        else
                        {
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "The device defaults to Vision ");

                            // Every label other than "IDG…" and "H…" that reaches this point is
                            // parsed as a whole number; a "C" label whose volume has DCIM\100MEDIA
                            // would throw FormatException here.
                            deviceFile.DeviceId = device.DriveLabel;
                            deviceFile.DeviceHashId = Int32.Parse(device.DriveLabel);
                            deviceFile.DeviceIdOriginal = device.DriveLabel;
                        }

                        // This mirrors the first overload's metadata step, on the GUID path
                        // instead of the drive letter.
                        if (Directory.Exists(device.GUID.Replace("?", ".") + "METADATAINFO"))
                        {
                            var dirMediaMetaData = dirs.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "METADATAINFO").Single();

                            var dirMediaFilesMetaDataEnum = dirMediaMetaData.GetFiles();
                            if (dirMediaFilesMetaDataEnum.LongCount() != 0)
                            {
                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Meta Data Information");

                                int deviceCountMediaFiles = dirMedia.EnumerateFiles()
                                    .Where(fi => !fi.Name.EndsWith(".dat"))
                                    .Where(fi => !fi.Name.EndsWith(".TXT"))
                                    .Count();
                                if (dirMediaFilesMetaDataEnum.Count() == 1)
                                {
                                    deviceFile.DeviceFileStatisticsModel.DeviceMetaDataFiles =
                                        dirMediaFilesMetaDataEnum.Select(f => f.FullName).Where(f => f.EndsWith(".TXT")).ToArray();
                                    deviceFile.DeviceFileStatisticsModel.MetaData = MetaDataEngine.ParseMetaData(deviceFile, deviceCountMediaFiles);
                                }
                            }
                        }

                        deviceFile.DeviceActiveStatus = true;
                        // Unlike the first overload, this filter uses ".txt" with a dot.
                        deviceFile.DeviceFileStatisticsModel.DeviceFiles =
                            deviceMediaFiles
                            .Select(f => f.FullName)
                            .Where(f => !f.EndsWith(".dat"))
                            .Where(f => !f.EndsWith(".TXT"))
                            .Where(f => !f.EndsWith(".txt"))
                            .ToArray();
                        deviceFile.DeviceFileStatisticsModel.DeviceFilesDirectory = dirMedia;
                        deviceFile.DeviceFileStatisticsModel.DeviceTotalFiles = deviceTotalFiles;
                        deviceFile.DeviceFileStatisticsModel.DeviceTotalFileSize = deviceTotalFileSize;
                        deviceFile.DeviceFileStatisticsModel.DeviceFileToCheckSums = new Dictionary<string, byte[]>();

                        cacheLock.EnterWriteLock();
                        deviceFileViewModels.Add(deviceFile);
                        cacheLock.ExitWriteLock();
                    }

                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "check if Fenix camera");
                    // The "F" test is case-sensitive, and it keeps Fenix volumes out of the
                    // 100MEDIA branch above and vice versa.
                    if (Directory.Exists(device.GUID.Replace("?", ".") + "DCIM") && (device.DriveLabel.StartsWith("F")))
                    {
                        DeviceBadgeInfo deviceBadge = deviceBadgeListInfos.Where(db => db.DeviceId == device.DriveLabel).FirstOrDefault();

                        // The DCIM check above used the GUID path, but the files are read through
                        // the drive letter.
                        var devices_root = new DirectoryInfo(device.DriveLetter + @":\");
                        // Every folder named DCIM anywhere on the drive is walked, not only the
                        // one at the root.
                        var dirs = devices_root.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "DCIM");
                        if (dirs != null)
                        {
                            List<FileInfo> deviceMediaFiles = new List<FileInfo>();
                            long deviceTotalFileSize = 0;
                            int deviceTotalFiles = 0;
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "get Fenix camera media file list");

                            foreach (var dir in dirs)
                            {

                                if (dir.Name == "DCIM")
                                {
                                    foreach (var dcimDir in dir.GetDirectories())
                                    {
                                        // All file types are taken, at any depth under each DCIM
                                        // subfolder, skipping files of 0 or 1 byte.
                                        foreach (var mediaFile in dcimDir.GetFiles("*", SearchOption.AllDirectories).Where(f => f.Length > 1))
                                        {
                                            deviceMediaFiles.Add(mediaFile);
                                            deviceTotalFiles++;
                                        }

                                        // The size adds only the top-level files of each DCIM
                                        // subfolder, with no type excluded, so nested files are
                                        // counted but not sized.
                                        deviceTotalFileSize += dcimDir.EnumerateFiles()
                                        .Sum(fs => fs.Length);
                                    }
                                }
                            }
                            // A Fenix layout with no media files produces no entry.
                            if (deviceTotalFiles == 0)
                            {
                                continue;
                            }
                            var deviceFile = new DeviceFileViewModel
                            {
                                DeviceDrive = device.DriveLetter + @":\",
                                DeviceUid = _randUuId.Next(_randUuidLow, _randUuidHigh),
                                DeviceFileStatisticsModel = new DeviceFileStatsModel(),
                                FirmwareDeviceId = deviceBadge == null ? "" : deviceBadge.DeviceId,
                                BadgeId = deviceBadge == null ? "" : deviceBadge.BadgeId,
                                MountedBeforeApplication = deviceBadge == null ? "" : deviceBadge.MountedBeforeApplication
                            };
                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "The device is Fenix");

                            deviceFile.DeviceId = device.DriveLabel.Substring(0);
                            // Label "F1234" gives DeviceId "F1234" and hash 1234.
                            deviceFile.DeviceHashId = Int32.Parse(device.DriveLabel.Substring(1));
                            deviceFile.DeviceIdOriginal = device.DriveLabel;

                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Collect GPSLog files for  Fenix");
                            // GPS files come from a folder named GPS_LOG anywhere on the drive,
                            // and every file in it is kept without filtering.
                            var dirMediaGPS = devices_root.Root.GetDirectories("*.*", SearchOption.AllDirectories).Where(dir => dir.Name == "GPS_LOG").FirstOrDefault();
                            if (dirMediaGPS != null)
                            {
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFilesDirectory = dirMediaGPS;
                                var dirMediaFilesGPSEnum = dirMediaGPS.GetFiles();
                                deviceFile.DeviceFileStatisticsModel.DeviceGPSFiles =
                                    dirMediaFilesGPSEnum.Select(f => f.FullName).ToArray();
                                deviceFile.DeviceFileStatisticsModel.GPSRawData = GPSEngine.GetGPSRawData(deviceFile);

                            }
                            deviceFile.DeviceActiveStatus = true;
                            // The Fenix file list keeps every collected file, with no extension
                            // filter.
                            deviceFile.DeviceFileStatisticsModel.DeviceFiles =
                                deviceMediaFiles
                                .Select(f => f.FullName)
                                .ToArray();
                            // As for capture devices, DeviceFilesDirectory is the drive root.
                            deviceFile.DeviceFileStatisticsModel.DeviceFilesDirectory = devices_root;
                            deviceFile.DeviceFileStatisticsModel.DeviceTotalFiles = deviceTotalFiles;
                            deviceFile.DeviceFileStatisticsModel.DeviceTotalFileSize = deviceTotalFileSize;
                            deviceFile.DeviceFileStatisticsModel.DeviceFileToCheckSums = new Dictionary<string, byte[]>();

                            cacheLock.EnterWriteLock();
                            deviceFileViewModels.Add(deviceFile);
                            cacheLock.ExitWriteLock();
                        }
                    }
                }
                catch (ArgumentNullException ex)
                {
                    // The volume is logged as an error and skipped; later volumes are still
                    // scanned.
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  GetDeviceFileViewModels ArgumentNull " + ex.Message);
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + ex.StackTrace);
                    Trace.WriteLine(ex.Message);
                }
                catch (InvalidOperationException ex)
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  GetDeviceFileViewModels InvalidOperation " + ex.Message);
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + ex.StackTrace);
                    Trace.WriteLine(ex.Message);
                }
            }
            // The list holds the entries in volume order, with the capture, 100MEDIA and Fenix
            // results of one volume in that order.
            return deviceFileViewModels;
        }

        /// <summary>
        ///     Return the list of allania device drives.
        /// </summary>
        internal static List<DriveInfo> GetAllaniaDeviceDrives(List<IDeviceFileViewModel> devicesInactive)
        {
            var allaniaDrives = new List<DriveInfo>();
            // DriveInfo.GetDrives lists every logical drive. IsAllaniaDrive keeps only removable
            // drives that are ready.
            var drives = DriveInfo.GetDrives();

            foreach (var driveInfo in drives)
            {
                // Both branches apply IsAllaniaDrive to every drive. The first branch also drops
                // drives whose root name matches an inactive device's DeviceDrive, compared
                // case-sensitively.
                if (devicesInactive.Count > 0)
                {
                    // IsAllaniaDrive runs first, so an unrecognized drive still raises its warning
                    // dialog even when it would be dropped as inactive.
                    if (IsAllaniaDrive(driveInfo) &&
                    !devicesInactive.Any(d => d.DeviceDrive.Equals(driveInfo.Name)))
                    {
                        allaniaDrives.Add(driveInfo);
                    }
                }
                else
                {
                    if (IsAllaniaDrive(driveInfo))
                    {
                         allaniaDrives.Add(driveInfo);
                    }
                }
            }
            return allaniaDrives;
        }

        /// <summary>
        ///     Return the list of allania device drives.
        /// </summary>
        internal static ObservableImmutableList<VolumeInfo> GetAllaniaDeviceDrives(ObservableImmutableList<VolumeInfo> driveList)
        {
            // The result is a new list; the input list is not changed.
            var allaniaDrives = new ObservableImmutableList<VolumeInfo>();

            // Each VolumeInfo entry is checked by label through IsAllaniaDrive.
            foreach (var driveInfo in driveList)
            {
                if (driveList.Count > 0)
                {
                    // A volume is dropped when any entry of the list has a GUID equal to this
                    // volume's DriveLabel.
                    if (IsAllaniaDrive(driveInfo) &&
                    !driveList.Any(d => d.GUID.Equals(driveInfo.DriveLabel)))
                    {
                        allaniaDrives.Add(driveInfo);
                    }
                }
                else
                {
                    if (IsAllaniaDrive(driveInfo))
                    {
                        allaniaDrives.Add(driveInfo);
                    }
                }
            }

            return allaniaDrives;
        }

        /// <summary>
        ///     Return the list of allania device drives.
        /// </summary>
        internal static List<DriveInfo> GetAllaniaDeviceDrives_(List<IDeviceFileViewModel> devicesInactive)
        {
            // Nothing is added to this list, so the method always returns an empty list.
            var allaniaDrives = new List<DriveInfo>();
            var drives = DriveInfo.GetDrives();

            return allaniaDrives;
        }

        /// <summary>
        ///     Return true if the device id matches 6 numeric values.
        /// </summary>
        private static bool IsVisionDeviceId(string deviceId)
        {
            // The pattern allows exactly six ASCII digits: "123456" passes, while "12345" and
            // "1234567" fail.
            Regex regex = new Regex(@"^([0-9]{6}$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (!regex.IsMatch(deviceId))
            {
                return false;
            }
            // In .NET, "$" also matches before a trailing newline, so "123456\n" passes the regex;
            // this check then rejects it because "\n" is not a digit.
            return deviceId.All(Char.IsDigit);
        }

        /// <summary>
        ///     Return true if the device id starts with "IDG".
        /// </summary>
        private static bool IsThirdEyeDeviceId(string deviceId)
        {
            // The test is case-sensitive and needs nothing after the prefix, so the label "IDG"
            // alone passes, and the later Int32.Parse of its empty tail throws FormatException.
            return deviceId.StartsWith("IDG");
        }

        /// <summary>
        ///     Return true if the device id matches 7 alpha-numeric values.
        /// </summary>
        private static bool IsHaloDeviceId(string deviceId)
        {
            // IgnoreCase lets "h123456" match the regex, but StartsWith("H") is case-sensitive, so
            // it returns false; "H123456" returns true.
            Regex regex = new Regex(@"^([A-Z]{1}[0-9]{6}$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (!regex.IsMatch(deviceId))
            {
                return false;
            }
            return deviceId.StartsWith("H");
        }

        /// <summary>
        ///     Return true if the device id is "C" followed by 6 numeric values.
        /// </summary>
        private static bool IsCaptureDeviceId(string deviceId)
        {
            // Same shape as the Halo pattern; only the leading letter "C" tells the two apart, so
            // no label passes both.
            Regex regex = new Regex(@"^([A-Z]{1}[0-9]{6}$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (!regex.IsMatch(deviceId))
            {
                return false;
            }
            return deviceId.StartsWith("C");
        }

        /// <summary>
        ///     Return true if the device id matches 5 alpha-numeric values.
        /// </summary>
        private static bool IsFenixDeviceId(string deviceId)
        {
            // One letter and four digits: "F1234" passes, while "F12345" fails the regex.
            Regex regex = new Regex(@"^([A-Z]{1}[0-9]{4}$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (!regex.IsMatch(deviceId))
            {
                return false;
            }
            return deviceId.StartsWith("F");
        }

        /// <summary>
        ///     Returns true if drive is a allania device drive.
        /// </summary>
        internal static bool IsAllaniaDrive(DriveInfo driveInfo)
        {
            // Drives that are not removable, or not ready, return false without a dialog.
            if (driveInfo.DriveType == DriveType.Removable && driveInfo.IsReady)
            {
                // An empty label shows the warning dialog and then falls through to return false.
                if (driveInfo.VolumeLabel == "")
                {
                    // Dispatcher.Invoke is synchronous, so the calling thread waits until the UI
                    // thread has run the dialog code.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => new MessageDialog("Invalid device! Please connect a valid device", "", MessageImageUri.Warning, Application.Current.MainWindow)));
                }
                else if (IsThirdEyeDeviceId(driveInfo.VolumeLabel))
                {
                    return true;
                }
                else if (IsVisionDeviceId(driveInfo.VolumeLabel))
                {
                    return true;
                }
                else if (IsHaloDeviceId(driveInfo.VolumeLabel))
                {
                    return true;
                }
                else if (IsCaptureDeviceId(driveInfo.VolumeLabel))
                {
                    return true;
                }
                else if (IsFenixDeviceId(driveInfo.VolumeLabel))
                {
                    return true;
                }
                else
                {
                    // Every call with an unrecognized label raises a new dialog, so each scan
                    // warns again for the same drive.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => new MessageDialog("Invalid device! Please connect a valid device", "", MessageImageUri.Warning, Application.Current.MainWindow)));
                }
            }

            return false;
        }

        /// <summary>
        ///     Returns true if drive is a allania device drive.
        /// </summary>
        internal static bool IsAllaniaDrive(VolumeInfo driveInfo)
        {
            // Only entries whose DriveType string is exactly "2" are considered; there is no
            // readiness check here, unlike the DriveInfo overload.
            if (driveInfo.DriveType == "2")
            {
                if (driveInfo.DriveLabel == "")
                {
                    // Same dialog and fall-through to false as in the DriveInfo overload.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => new MessageDialog("Invalid device! Please connect a valid device", "", MessageImageUri.Warning, Application.Current.MainWindow)));
                }
                else if (IsThirdEyeDeviceId(driveInfo.DriveLabel))
                {
                    return true;
                }
                else if (IsVisionDeviceId(driveInfo.DriveLabel))
                {
                    return true;
                }
                else if (IsHaloDeviceId(driveInfo.DriveLabel))
                {
                    return true;
                }
                else if (IsCaptureDeviceId(driveInfo.DriveLabel))
                {
                    return true;
                }
                else if (IsFenixDeviceId(driveInfo.DriveLabel))
                {
                    return true;
                }
                else
                {
                    // Any removable volume whose label matches none of the five predicates raises
                    // the warning and returns false.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => new MessageDialog("Invalid device! Please connect a valid device", "", MessageImageUri.Warning, Application.Current.MainWindow)));
                }
            }

            return false;
        }

        /// <summary>
        ///     Returns list of Third Eye devices.
        /// </summary>
        internal static List<DriveInfo> GetThirdEyeDeviceDrives()
        {
            // Drives are matched by label prefix only, without the dialogs raised by
            // IsAllaniaDrive.
            var thirdEyeDrives = new List<DriveInfo>();

            try
            {
                // An IOException or UnauthorizedAccessException during the scan is traced, and the
                // drives found up to that point are returned.
                var drives = DriveInfo.GetDrives();
                foreach (var driveInfo in drives)
                {
                    if (IsThirdEyeDrive(driveInfo))
                    {
                        thirdEyeDrives.Add(driveInfo);
                    }
                }
            }
            catch (IOException ex)
            {
                Trace.WriteLine(ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return thirdEyeDrives;
        }

        /// <summary>
        ///     Returns true if drive is a Third Eye device.
        /// </summary>
        internal static bool IsThirdEyeDrive(DriveInfo drive)
        {
            // IsReady is checked first: reading VolumeLabel on a removable drive with no media,
            // such as an empty card reader, throws IOException.
            if (drive.DriveType == DriveType.Removable && drive.IsReady)
            {
                // The "IDG" test is case-sensitive; "idg123" returns false.
                if (drive.VolumeLabel.StartsWith("IDG"))
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        ///     Returns true if drive is a Halo device.
        /// </summary>
        internal static bool IsHaloDrive(DriveInfo drive)
        {
            // As for Third Eye drives, IsReady is checked before the label is read.
            if (drive.DriveType == DriveType.Removable && drive.IsReady)
            {
                // Upper-case "H" followed by six digits.
                if (IsHaloDeviceId(drive.VolumeLabel))
                {
                    return true;
                }
                return false;
            }

            return false;
        }
    }
}
