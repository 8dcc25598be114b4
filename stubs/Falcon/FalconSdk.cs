// Stand-in for the Falcon SDK, which drives the Fenix camera and can't be had. It simulates one
// Fenix camera: the first subfolder of the folder named by the appSettings key VisionCameraFolder
// whose camera.ini says Kind=Fenix (the same simulated cameras as the device kit's stand-in); the
// folder's name is the camera's id and camera.ini's PoliceId= its police id.
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Falcon
{
    public class FalconDeviceInformation
    {
        public string DeviceId { get; set; }
        public string PoliceId { get; set; }
    }

    public interface IFalconSdk
    {
        bool CheckDeviceState();
        FalconDeviceInformation GetDeviceInformation();
        bool Mount();
    }

    public class FalconSdk : IFalconSdk
    {
        public bool Mounted { get; private set; }

        /// <summary>
        /// The simulated Fenix camera's folder, or null when none is attached.
        /// </summary>
        private static string FindCamera()
        {
            var root = ConfigurationManager.AppSettings["VisionCameraFolder"];
            root = string.IsNullOrEmpty(root) ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, root);
            if (root == null || !Directory.Exists(root))
            {
                return null;
            }
            return Directory.GetDirectories(root).OrderBy(d => d).FirstOrDefault(d => ReadInfo(d, "Kind") == "Fenix");
        }

        private static string ReadInfo(string folder, string key)
        {
            var file = Path.Combine(folder, "camera.ini");
            var line = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).FirstOrDefault(kv => kv.Length == 2 && kv[0].Trim() == key) : null;
            return line == null ? "" : line[1].Trim();
        }

        /// <summary>
        /// True while a Fenix camera is attached.
        /// </summary>
        public bool CheckDeviceState()
        {
            return FindCamera() != null;
        }

        public FalconDeviceInformation GetDeviceInformation()
        {
            var folder = FindCamera();
            return folder == null ? null : new FalconDeviceInformation { DeviceId = Path.GetFileName(folder), PoliceId = ReadInfo(folder, "PoliceId") };
        }

        public bool Mount()
        {
            Mounted = CheckDeviceState();
            return Mounted;
        }
    }
}
