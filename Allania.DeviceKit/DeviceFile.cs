/*
 * Wraps one file entry listed by a VisionDevice. Its name, size and packed timestamps come from a
 * DeviceFileInfo record, and ImportFile passes the entry's index and length to the device's _dev
 * to copy the file out.
 */
using System;
using System.Text;

namespace Allania.DeviceKit
{
    public class DeviceFile
    {
        private DeviceFileInfo _fi;
        private int _index;

        /// <summary>
        /// Fixed-width ASCII name, with trailing NUL and space padding trimmed.
        /// </summary>
        public String Name => Encoding.ASCII.GetString(_fi.filename).TrimEnd('\0', ' ');
        public UInt64 Length => _fi.fstfz;

        public DateTime LastAccessTime => GetTime(_fi.fstad, _fi.fstact, _fi.fstautc);
        public DateTime LastUpdateTime => GetTime(_fi.fstud, _fi.fstuc, _fi.fstuutc);
        public DateTime CreationTime => GetTime(_fi.fstcd, _fi.fstcc, _fi.fstcutc);

        public VisionDevice Device { get; private set; }

        public event EventHandler<DeviceFileImportEventArgs> ImportProgress;

        internal DeviceFile(VisionDevice device, DeviceFileInfo fi, int index)
        {
            _fi = fi;
            Device = device;
            _index = index;
        }

        public void ImportFile(String destination)
        {
            // The ImportProgress delegate is passed as it stands at call time, so handlers added
            // later are not notified for this import.
            Device._dev.ImportFile(destination, _index, Length, ImportProgress);
        }

        public override string ToString()
        {
            // Integer division rounds down, so 1500 bytes shows as 1KB.
            return $"{Name} - ({Length / 1024}KB)";
        }

        /// <summary>
        /// Unpacks MS-DOS packed date and time fields. Seconds are stored halved, so a field of 17
        /// gives 34, and a zero month or day makes the DateTime constructor throw.
        /// </summary>
        private DateTime GetTime(UInt16 date, UInt16 time, Byte utcOffset)
        {
            int year = ((date >> 9) & 0x7F) + 1980;
            int month = (date >> 5) & 0xF;
            int day = (date >> 0) & 0x1F;

            int hour = (time >> 11) & 0x1F;
            int minute = (time >> 5) & 0x3F;
            int second = ((time >> 0) & 0x1F) * 2;

            return new DateTime(year, month, day, hour, minute, second);
        }
    }
}
