using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Allania.BodyCam.Sync.Engines.FileSystem;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.ViewModels;

namespace Allania.BodyCam.Sync.Extensions.Storage
{
    /// <summary>
    /// Copies a camera's files to the storage drive.
    /// </summary>
    public class StorageEngine
    {
        /// <summary>
        /// Set when the camera's drive went away during the last copy.
        /// </summary>
        public static bool disconnected = false;

        /// <summary>
        /// Copies each file of DeviceFiles, in blocks of the buffer size, under its own name into
        /// the device's new folder on the storage drive (LocalStorage). A name already in the
        /// folder counts as a duplicate and is not copied again; any other failure counts as an
        /// unknown error. Both are written to the device's log.
        /// </summary>
        public static async Task<IDeviceFileViewModel> WriteDeviceFilesAsync(IDeviceFileViewModel device)
        {
            disconnected = false;
            var statistics = device.DeviceFileStatisticsModel;
            statistics.LocalStorage = ConfigurationManager.AppSettings["StorageDrive"] + FileSystemEngine.CheckLocalFileSystemStoragePath(device);
            var buffer = new byte[FileSystemEngine.GetBufferSize()];
            var drive = device.DeviceDrive.Replace("?", ".");
            double copied = 0;
            var done = 0;

            foreach (var file in statistics.DeviceFiles)
            {
                var name = Path.GetFileName(file);
                var target = statistics.LocalStorage + @"\" + name;
                try
                {
                    statistics.DeviceFile = new FileInfo(file);
                    if (File.Exists(target))
                    {
                        device.DuplicateFileErrorCount += 1;
                        WriteDeviceLog(device, "Duplicate file " + name + " is already in " + statistics.LocalStorage);
                    }
                    else
                    {
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, buffer.Length, true))
                        using (var destination = new FileStream(target, FileMode.CreateNew, FileAccess.Write, FileShare.None, buffer.Length, true))
                        {
                            int read;
                            while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await destination.WriteAsync(buffer, 0, read);
                                copied += read;
                                statistics.DeviceTotalTransferFileSize = copied;
                                device.DeviceTotalTransitProgression = copied;
                                device.DeviceFilesTransitStatus = statistics.DeviceTotalFileSize > 0 ? Math.Min(100, copied * 100 / statistics.DeviceTotalFileSize) : 100;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!Directory.Exists(drive))
                    {
                        disconnected = true;
                        WriteDeviceLog(device, "The camera was disconnected while " + name + " was copied.");
                        break;
                    }
                    device.UnknownErrorCount += 1;
                    WriteDeviceLog(device, "Unable to copy file " + name + ": " + ex.Message);
                }
                device.DeviceTotalProgression = ++done;
            }
            return device;
        }

        /// <summary>
        /// This machine's IPv4 address, or the loopback address when it has none.
        /// </summary>
        public static IPAddress GetIP()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)) ?? IPAddress.Loopback;
        }

        /// <summary>
        /// Appends to Logs\&lt;DeviceId&gt;.log, the log that a double-click on the device's row
        /// opens.
        /// </summary>
        private static void WriteDeviceLog(IDeviceFileViewModel device, string message)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Allania", "Allania Device File Export Tool", "Logs");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, device.DeviceId + ".log"), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") + "\t" + message + Environment.NewLine);
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, device.DeviceId + ": " + message);
        }
    }
}
