using System;
using System.Linq;

namespace Allania.DeviceKit
{
    /// <summary>
    /// One attached camera, Vision or Fenix, driven through its native layer.
    /// </summary>
    public class VisionDevice
    {
        internal readonly NativeCamera _dev;

        internal VisionDevice(NativeCamera dev)
        {
            _dev = dev;
        }

        public String SerialId => _dev.SerialId;
        public String PoliceId => _dev.PoliceId;
        public bool IsVisionDevice => _dev.IsVision;

        /// <summary>
        /// The files on the camera; DeviceFile objects are made only here.
        /// </summary>
        public DeviceFile[] Files => _dev.ListFiles().Select((fi, index) => new DeviceFile(this, fi, index)).ToArray();

        /// <summary>
        /// Switches the camera to mass storage, so that its drive appears.
        /// </summary>
        public void Mount()
        {
            _dev.Mount();
        }
    }
}
