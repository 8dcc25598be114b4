/*
 * Turns Windows device-change messages into .NET events. DeviceDetector creates its window handle
 * when it is constructed, so its events fire only on a thread that pumps messages. WndProc hands
 * every message to OnDeviceChange before default processing. DriveChangedEventArgs carries the
 * drive string for the internal events, and DeviceMountedEventArgs is a public type that holds a
 * drive string the same way.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Allania.DeviceKit
{
    public class DeviceMountedEventArgs : EventArgs
    {
        public String Drive { get; private set; }

        internal DeviceMountedEventArgs(String drive)
        {
            Drive = drive;
        }
    }

    internal class DriveChangedEventArgs : EventArgs
    {
        internal readonly String Drive;

        internal DriveChangedEventArgs(String drive)
        {
            Drive = drive;
        }
    }

    /// <summary>
    /// A hidden window that receives the system's WM_DEVICECHANGE broadcasts and turns the arrival
    /// and removal of a volume into DriveArrived and DriveRemoved with the drive, such as "E:\",
    /// and any other change of the attached devices into DevicesChanged.
    /// </summary>
    internal class DeviceDetector : NativeWindow
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        /// <summary>
        /// Mirrors the native volume broadcast header field by field, and sequential layout keeps
        /// the offsets in step. Only the device type and unit mask are read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public int dbcv_unitmask;
            public short dbcv_flags;
        }

        internal event EventHandler<DriveChangedEventArgs> DriveArrived;
        internal event EventHandler<DriveChangedEventArgs> DriveRemoved;
        internal event EventHandler DevicesChanged;

        internal DeviceDetector()
        {
            // Creating the handle here lets the system deliver WM_DEVICECHANGE to this window as
            // soon as the object exists.
            CreateHandle(new CreateParams { Caption = GetType().FullName });
        }

        protected override void WndProc(ref Message m)
        {
            OnDeviceChange(m);
            base.WndProc(ref m);
        }

        internal void OnDeviceChange(Message m)
        {
            var eventType = m.WParam.ToInt32();
            // DevicesChanged is raised on its own, and a message of this kind then returns at the
            // next check.
            if (m.Msg == WM_DEVICECHANGE && eventType == DBT_DEVNODES_CHANGED)
            {
                DevicesChanged?.Invoke(this, EventArgs.Empty);
            }
            // Only arrival and completed removal carry a broadcast header in LParam, and a zero
            // pointer is skipped before marshalling.
            if (m.Msg != WM_DEVICECHANGE || (eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE) || m.LParam == IntPtr.Zero)
            {
                return;
            }
            var volume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
            if (volume.dbcv_devicetype != DBT_DEVTYP_VOLUME)
            {
                return;
            }
            // Each set bit of the unit mask is a drive letter: mask 0x10 sets bit 4, giving E:\.
            // Several set bits raise one event per drive, in letter order.
            for (var unit = 0; unit < 26; unit++)
            {
                if ((volume.dbcv_unitmask & (1 << unit)) != 0)
                {
                    var args = new DriveChangedEventArgs((char)('A' + unit) + ":\\");
                    (eventType == DBT_DEVICEARRIVAL ? DriveArrived : DriveRemoved)?.Invoke(this, args);
                }
            }
        }
    }
}
