// Stand-in for the Vision camera's native layer (the camera maker's, which can't be had): it
// enumerates cameras, reads their serial and police id, switches them to mass storage, and lists
// and imports their files. It simulates cameras from folders: each subfolder of the folder named
// by the appSettings key VisionCameraFolder is one attached camera, its name the serial number,
// its camera.ini giving PoliceId= and Kind= (Vision or Fenix), its other files the camera's files.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace Allania.DeviceKit
{
    internal class NativeCamera
    {
        private const string InfoFile = "camera.ini";
        private const int BlockSize = 64 * 1024;

        private readonly string _folder;

        private NativeCamera(string folder)
        {
            _folder = folder;
            var info = File.ReadAllLines(Path.Combine(folder, InfoFile))
                .Select(line => line.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2)
                .ToDictionary(kv => kv[0].Trim(), kv => kv[1].Trim());
            SerialId = Path.GetFileName(folder);
            PoliceId = info.ContainsKey("PoliceId") ? info["PoliceId"] : "";
            IsVision = !info.ContainsKey("Kind") || info["Kind"] != "Fenix";
        }

        internal string SerialId { get; private set; }
        internal string PoliceId { get; private set; }
        internal bool IsVision { get; private set; }
        internal bool Mounted { get; private set; }

        internal static List<NativeCamera> Enumerate()
        {
            var root = ConfigurationManager.AppSettings["VisionCameraFolder"];
            root = string.IsNullOrEmpty(root) ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, root);
            if (root == null || !Directory.Exists(root))
            {
                return new List<NativeCamera>();
            }
            return Directory.GetDirectories(root).Where(d => File.Exists(Path.Combine(d, InfoFile)))
                .OrderBy(d => d).Select(d => new NativeCamera(d)).ToList();
        }

        internal void Mount()
        {
            Mounted = true;
        }

        private string[] Files()
        {
            return Directory.GetFiles(_folder).Where(f => Path.GetFileName(f) != InfoFile).OrderBy(f => f).ToArray();
        }

        internal DeviceFileInfo[] ListFiles()
        {
            return Files().Select(f =>
            {
                var file = new FileInfo(f);
                var name = new byte[64];
                var bytes = Encoding.ASCII.GetBytes(file.Name);
                Array.Copy(bytes, name, Math.Min(bytes.Length, name.Length));
                return new DeviceFileInfo
                {
                    filename = name,
                    fstfz = (ulong)file.Length,
                    fstad = FatDate(file.LastAccessTime), fstact = FatTime(file.LastAccessTime),
                    fstud = FatDate(file.LastWriteTime), fstuc = FatTime(file.LastWriteTime),
                    fstcd = FatDate(file.CreationTime), fstcc = FatTime(file.CreationTime)
                };
            }).ToArray();
        }

        /// <summary>
        /// Copies the file at index to destination in blocks, reporting the bytes copied so far
        /// after each block.
        /// </summary>
        internal void ImportFile(string destination, int index, ulong length, EventHandler<DeviceFileImportEventArgs> progress)
        {
            using (var source = File.OpenRead(Files()[index]))
            using (var target = File.Create(destination))
            {
                var buffer = new byte[BlockSize];
                ulong copied = 0;
                int read;
                while (copied < length && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    copied += (ulong)read;
                    progress?.Invoke(this, new DeviceFileImportEventArgs(copied));
                }
            }
        }

        private static ushort FatDate(DateTime time)
        {
            return (ushort)(((time.Year - 1980) << 9) | (time.Month << 5) | time.Day);
        }

        private static ushort FatTime(DateTime time)
        {
            return (ushort)((time.Hour << 11) | (time.Minute << 5) | (time.Second / 2));
        }
    }
}
