/*
 * Creates dated storage folders for a device, either on a network share reached under an
 * impersonated account or on a local drive named in application settings, and returns the folder
 * path relative to its storage root. Each builder checks each folder level and creates only the
 * missing ones, ending with a folder named for the current local time. IsFileExist and DeleteFile
 * rebuild a full path from a root, a relative targetPath and the device file's name. GetBufferSize
 * turns a configured size label into a byte count.
 */
using System;
using System.Configuration;
using System.IO;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.Engines.Security;
using Allania.BodyCam.Sync.Models;
using Allania.BodyCam.Sync.ViewModels;
using File = System.IO.File;

namespace Allania.BodyCam.Sync.Engines.FileSystem
{
    public class FileSystemEngine
    {
        /// <summary>
        /// Static and shared by CheckFileSystemStoragePath and DeleteFile, which both read the
        /// share address, path and credentials through it.
        /// </summary>
        private static DALROTO.Middleware.GlobalConfigurationManager.IConfigurationManager configurationManager =
            new DALROTO.Middleware.GlobalConfigurationManager.Configuration.ConfigurationManager();

        public static String CheckFileSystemStoragePath(IDeviceFileViewModel device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get storage path");
            var remoteStorageConfigSettings = configurationManager.GetConfiguration<ExtractorConfiguration>();
            using var impersonate = new WrappedImpersonationContext("",
                remoteStorageConfigSettings.FileSystemSetting.Username,
                remoteStorageConfigSettings.FileSystemSetting.Password);
            // The folder checks and creation below run under the configured file-system account,
            // so that account needs create rights on the share; the thread leaves it on return.
            impersonate.Enter();
            string targetPath = System.IO.Path.Combine($"\\\\{remoteStorageConfigSettings.FileSystemSetting.IpAddress}{remoteStorageConfigSettings.FileSystemSetting.Path}");

            targetPath += "\\DALROTO_STORAGE";
            // Mirrors targetPath without the share root. This shorter form, starting with a
            // backslash, is what the method returns.
            string targetPathShort = "\\DALROTO_STORAGE";


            // The check at each level keeps an existing folder as it is, so repeated calls for the
            // same user and device reuse their folders.
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            targetPath = targetPath + "\\" + device.DeviceUserId;
            targetPathShort = targetPathShort + "\\" + device.DeviceUserId;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            targetPath = targetPath + "\\" + device.DeviceId;
            targetPathShort = targetPathShort + "\\" + device.DeviceId;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // The timestamp is precise only to the second, so two calls in the same second for the
            // same device resolve to the same folder. The Exists check lets the second call reuse
            // it.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            targetPath = targetPath + "\\" + timestamp;
            targetPathShort = targetPathShort + "\\" + timestamp;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            
            // The result has the form \DALROTO_STORAGE\{DeviceUserId}\{DeviceId}\{timestamp},
            // relative to the share root.
            return targetPathShort;
        }

        public static String CheckLocalFileSystemStoragePath(IDeviceFileViewModel device)
        {
            var appSettings = ConfigurationManager.AppSettings;
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get storage path");
            // StorageDrive is joined to the folder name with no separator, so the setting must end
            // in one. For example, D:\ gives D:\BODYCAM_FILES.
            string targetPath = appSettings["StorageDrive"];
            targetPath += "BODYCAM_FILES";
            // Unlike the share variant, this relative path has no leading backslash.
            string targetPathShort = "BODYCAM_FILES";


            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }


            // When BadgeId is empty, the badge level is skipped and the DeviceId folder sits
            // directly under BODYCAM_FILES.
            if (device.BadgeId != "")
            {
                targetPath = targetPath + "\\" + device.BadgeId;
                targetPathShort = targetPathShort + "\\" + device.BadgeId;

                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
            }

            targetPath = targetPath + "\\" + device.DeviceId;
            targetPathShort = targetPathShort + "\\" + device.DeviceId;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            targetPath = targetPath + "\\" + timestamp;
            targetPathShort = targetPathShort + "\\" + timestamp;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            
            return targetPathShort;
        }


        /// <summary>
        /// Only the exact labels "1 MB" to "10 MB" are recognised, each meaning that many times
        /// 1,048,576 bytes. For example, "4 MB" gives 4,194,304. Any other value, a missing key
        /// included, falls back to 1 MB.
        /// </summary>
        public static Int32 GetBufferSize()
        {
            var appSettings = ConfigurationManager.AppSettings;

            if (appSettings["BufferSize"] == "1 MB")
            {
                return 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "2 MB")
            {
                return 2 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "3 MB")
            {
                return 3 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "4 MB")
            {
                return 4 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "5 MB")
            {
                return 5 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "6 MB")
            {
                return 6 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "7 MB")
            {
                return 7 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "8 MB")
            {
                return 8 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "9 MB")
            {
                return 9 * 1024 * 1024;
            }
            else if (appSettings["BufferSize"] == "10 MB")
            {
                return 10 * 1024 * 1024;
            }
            else
            {
                return 1024 * 1024;
            }
        }

        /// <summary>
        /// The file-server user and password settings are decrypted through SecurityEngine before
        /// impersonation. The check then runs under that account.
        /// </summary>
        public static bool IsFileExist(IDeviceFileViewModel device, String targetPath)
        {
            var appSettings = ConfigurationManager.AppSettings;
            using var impersonate = new WrappedImpersonationContext("",
                SecurityEngine.FromBase64Decrypted(appSettings["FileServerUser"]),
                SecurityEngine.FromBase64Decrypted(appSettings["FileServerPassword"]));

            impersonate.Enter();

            // FileStorageServerPath and targetPath are joined with no separator, so one of them
            // must supply the backslash between them. Only the device file's name is taken from
            // the device, so DeviceFileStatisticsModel and its DeviceFile must be set.
            if (File.Exists(appSettings["FileStorageServerPath"] + targetPath + "\\" + device.DeviceFileStatisticsModel.DeviceFile.Name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same share settings and root as CheckFileSystemStoragePath but joins the root
        /// and targetPath with a backslash. It returns true only when a file was found and deleted,
        /// and false when there was nothing to delete.
        /// </summary>
        public static bool DeleteFile(IDeviceFileViewModel device, String targetPath)
        {
            var remoteStorageConfigSettings = configurationManager.GetConfiguration<ExtractorConfiguration>();
            using var impersonate = new WrappedImpersonationContext("",
                remoteStorageConfigSettings.FileSystemSetting.Username,
                remoteStorageConfigSettings.FileSystemSetting.Password);
            impersonate.Enter();

            string targetFile = System.IO.Path.Combine($"\\\\{remoteStorageConfigSettings.FileSystemSetting.IpAddress}{remoteStorageConfigSettings.FileSystemSetting.Path}");
            if (File.Exists(targetFile + "\\" + targetPath + "\\" + device.DeviceFileStatisticsModel.DeviceFile.Name))
            {
                File.Delete(targetFile + "\\" + targetPath + "\\" + device.DeviceFileStatisticsModel.DeviceFile.Name);
                return true;
            }

            return false;
        }


    }
}
