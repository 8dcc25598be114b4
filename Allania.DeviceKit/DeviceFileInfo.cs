using System;
using System.Runtime.InteropServices;

namespace Allania.DeviceKit
{
    /// <summary>
    /// The camera's fixed-width directory record of one file: its name, size, and the FAT-packed
    /// date and time with a UTC offset of its last access (fstad, fstact, fstautc), last update
    /// (fstud, fstuc, fstuutc) and creation (fstcd, fstcc, fstcutc).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DeviceFileInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] filename;
        public UInt64 fstfz;
        public UInt16 fstad;
        public UInt16 fstact;
        public Byte fstautc;
        public UInt16 fstud;
        public UInt16 fstuc;
        public Byte fstuutc;
        public UInt16 fstcd;
        public UInt16 fstcc;
        public Byte fstcutc;
    }
}
