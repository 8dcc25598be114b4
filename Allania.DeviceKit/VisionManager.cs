using System;
using System.Linq;

namespace Allania.DeviceKit
{
    /// <summary>
    /// Lists the attached cameras and tells of cameras that come and go (scanning again whenever
    /// the system's devices change) and of drives that are mounted and dismounted.
    /// </summary>
    public class VisionManager
    {
        public event EventHandler DeviceInserted;
        public event EventHandler DeviceRemoved;
        public event EventHandler<DeviceMountedEventArgs> DeviceMounted;
        public event EventHandler<DeviceMountedEventArgs> DeviceDismounted;

        internal readonly DeviceDetector _detector;

        public VisionManager()
        {
            Devices = new VisionDevice[0];
            _detector = new DeviceDetector();
            _detector.DriveArrived += (s, e) => DeviceMounted?.Invoke(this, new DeviceMountedEventArgs(e.Drive));
            _detector.DriveRemoved += (s, e) => DeviceDismounted?.Invoke(this, new DeviceMountedEventArgs(e.Drive));
            _detector.DevicesChanged += (s, e) => ScanDevices();
        }

        public VisionDevice[] Devices { get; private set; }

        /// <summary>
        /// Lists the cameras anew, raising DeviceInserted for each new one and DeviceRemoved for
        /// each one gone, with the camera as sender.
        /// </summary>
        public void ScanDevices()
        {
            var found = NativeCamera.Enumerate();
            var previous = Devices;
            Devices = found.Select(camera => previous.FirstOrDefault(d => d.SerialId == camera.SerialId) ?? new VisionDevice(camera)).ToArray();
            foreach (var gone in previous.Where(d => !Devices.Contains(d)))
            {
                DeviceRemoved?.Invoke(gone, EventArgs.Empty);
            }
            foreach (var come in Devices.Where(d => !previous.Contains(d)))
            {
                DeviceInserted?.Invoke(come, EventArgs.Empty);
            }
        }
    }
}
