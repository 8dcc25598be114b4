using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace Allania.DeviceKit
{
    public class DeviceMountedEventArgs : EventArgs
    {
        public String Drive { get; private set; }

        /// <summary>
        /// Only code inside this library can create these arguments, so subscribers receive the
        /// drive value but never construct one.
        /// </summary>
        internal DeviceMountedEventArgs(String drive)
        {
            Drive = drive;
        }
    }

    /// <summary>
    /// Internal counterpart of the mounted event; the drive field is fixed once it is constructed.
    /// </summary>
    internal class DriveChangedEventArgs : EventArgs
    {
        internal readonly String Drive;

        internal DriveChangedEventArgs(String drive)
        {
            Drive = drive;
        }
    }
}
