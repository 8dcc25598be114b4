/*
 * Carries a progress figure, CurrentLength, for the ImportProgress event raised during a device
 * file import.
 */
using System;

namespace Allania.DeviceKit
{
    public class DeviceFileImportEventArgs : EventArgs
    {
        public readonly UInt64 CurrentLength;

        internal DeviceFileImportEventArgs(UInt64 currentLength)
        {
            CurrentLength = currentLength;
        }
    }
}
