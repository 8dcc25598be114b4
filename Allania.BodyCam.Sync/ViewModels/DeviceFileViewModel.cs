/*
 * Holds the bindable state of one connected device and its file transfer for a WPF view:
 * identifiers, assignee, drive, lock and unlock timestamps, progress values, error counts, status
 * messages, colors, and Visibility and Thickness values that the view can bind to. Each property
 * setter compares the new value with its backing field and raises PropertyChanged through
 * NotifyPropertyChanged only when the value differs, so bound controls refresh only on real
 * changes. Equals and GetHashCode both use the same eight identity values (drive, assignee, user
 * id, user uuid, status, device id, hash id and uid), so progress, counts, messages and layout
 * values never affect equality.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Allania.BodyCam.Sync.ViewModels
{
    /// <summary>
    /// Raising PropertyChanged with the exact property name is what lets WPF bindings on these
    /// properties refresh; the class also implements IDeviceFileViewModel.
    /// </summary>
    public class DeviceFileViewModel : INotifyPropertyChanged, IDeviceFileViewModel
    {
        /// <summary>
        /// Each private backing field in this class is written only by its own property setter, so
        /// every change passes through that setter's comparison and notification.
        /// </summary>
        private string _deviceAssignee;
        private string _deviceUserId;
        private Guid _deviceUserUuid;
        private string _deviceDrive;
        private string _deviceId;
        private string _deviceIdOriginal;
        /// <summary>
        /// Before they are set, both timestamps hold default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime _timestampLockUSB;
        private DateTime _timestampUnLockUSB;
        private int _deviceHashId;
        private string _deviceStatus;
        private bool _deviceActiveStatus;
        private int _deviceUid;
        /// <summary>
        /// Until they are assigned, both Guid fields hold Guid.Empty.
        /// </summary>
        private Guid _deviceIdUuid;
        /// <summary>
        /// With the double-backed properties, assigning NaN always raises a notification, even when
        /// the field already holds NaN, because NaN != NaN is true.
        /// </summary>
        private double _deviceFilesTransitStatus;
        private string _foregroundcolor;
        private int _duplicatefileerrorcount;
        private int _unknownerrorcount;
        private bool _showtooltip;
        //OMN-424: Display the Firmware_of_ the_sDevice_ and Serial_Nos
        private string _fwserialno;
        private string _fileserialno;
        //OMN-3326 Display Badge Id with Serial Number
        private string _badgeId;
        public string DeviceAssignee
        {
            get { return _deviceAssignee; }
            set
            {
                // String != compares contents, so assigning an equal string held in another
                // instance raises no event, and neither does setting null when the field is
                // already null.
                if (value != _deviceAssignee)
                {
                    _deviceAssignee = value;
                    NotifyPropertyChanged("DeviceAssignee");
                }
            }
        }

        public string DeviceUserId
        {
            get { return _deviceUserId; }
            set
            {
                if (value != _deviceUserId)
                {
                    _deviceUserId = value;
                    NotifyPropertyChanged("DeviceUserId");
                }
            }
        }

        public Guid DeviceUserUuId
        {
            get { return _deviceUserUuid; }
            set
            {
                if (value != _deviceUserUuid)
                {
                    _deviceUserUuid = value;
                    // The string passed here must match the property name exactly, including the
                    // "UuId" casing, or a binding to DeviceUserUuId will not refresh.
                    NotifyPropertyChanged("DeviceUserUuId");
                }
            }
        }


        public Guid DeviceIdUuid
        {
            get { return _deviceIdUuid; }
            set
            {
                if (value != _deviceIdUuid)
                {
                    _deviceIdUuid = value;
                    NotifyPropertyChanged("DeviceIdUuid");
                }
            }
        }

        public string DeviceDrive
        {
            get { return _deviceDrive; }
            set
            {
                if (value != _deviceDrive)
                {
                    _deviceDrive = value;
                    NotifyPropertyChanged("DeviceDrive");
                }
            }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                if (value != _deviceId)
                {
                    _deviceId = value;
                    NotifyPropertyChanged("DeviceId");
                }
            }
        }

        public string BadgeId
        {
            get { return _badgeId; }
            set
            {
                if (value != _badgeId)
                {
                    _badgeId = value;
                    NotifyPropertyChanged("BadgeId");
                }
            }
        }

        private double _devicetotalprogress;
        public double DeviceTotalProgression
        {
            get { return _devicetotalprogress; }
            set
            {
                // Assigning the same progress value again, for example 50.0 after 50.0, is
                // ignored, so repeated progress reports with unchanged values cause no UI update.
                if (value != _devicetotalprogress)
                {
                    _devicetotalprogress = value;
                    NotifyPropertyChanged("DeviceTotalProgression");
                }
            }
        }

        private double _devicetransitprogress;
        public double DeviceTotalTransitProgression
        {
            get { return _devicetransitprogress; }
            set
            {
                if (value != _devicetransitprogress)
                {
                    _devicetransitprogress = value;
                    NotifyPropertyChanged("DeviceTotalTransitProgression");
                }
            }
        }

        public string DeviceIdOriginal
        {
            get { return _deviceIdOriginal; }
            set
            {
                if (value != _deviceIdOriginal)
                {
                    _deviceIdOriginal = value;
                    NotifyPropertyChanged("DeviceIdOriginal");
                }
            }
        }
        private string _firmwareDeviceId;

        public string FirmwareDeviceId
        {
            get { return _firmwareDeviceId; }
            set
            {
                if (value != _firmwareDeviceId)
                {
                    _firmwareDeviceId = value;
                    NotifyPropertyChanged("FirmwareDeviceId");
                }
            }
        }


     private   string _mountedbeforeapplication;

        public string MountedBeforeApplication
        {
            get { return _mountedbeforeapplication; }
            set
            {
                if (value != _mountedbeforeapplication)
                {
                    _mountedbeforeapplication = value;
                    NotifyPropertyChanged("MountedBeforeApplication");
                }
            }
        }
        public DateTime TimestampLockUSB
        {
            get { return _timestampLockUSB; }
            set
            {
                // DateTime equality compares only ticks and ignores Kind, so a value with the same
                // ticks but a different Kind is treated as unchanged and raises no event.
                if (value != _timestampLockUSB)
                {
                    _timestampLockUSB = value;
                    NotifyPropertyChanged("TimestampLockUSB");
                }
            }
        }

        public DateTime TimestampUnLockUSB
        {
            get { return _timestampUnLockUSB; }
            set
            {
                if (value != _timestampUnLockUSB)
                {
                    _timestampUnLockUSB = value;
                    NotifyPropertyChanged("TimestampUnLockUSB");
                }
            }
        }

        /// <summary>
        /// DeviceHashId is one of the eight values that Equals and GetHashCode combine, so changing
        /// it changes this object's identity.
        /// </summary>
        public int DeviceHashId
        {
            get { return _deviceHashId; }
            set
            {
                if (value != _deviceHashId)
                {
                    _deviceHashId = value;
                    NotifyPropertyChanged("DeviceHashId");
                }
            }
        }

        public string DeviceStatus
        {
            get { return _deviceStatus; }
            set
            {
                if (value != _deviceStatus)
                {
                    _deviceStatus = value;
                    NotifyPropertyChanged("DeviceStatus");
                }
            }
        }

        public bool DeviceActiveStatus
        {
            get { return _deviceActiveStatus; }
            set
            {
                if (value != _deviceActiveStatus)
                {
                    _deviceActiveStatus = value;
                    NotifyPropertyChanged("DeviceActiveStatus");
                }
            }
        }

        public int DeviceUid
        {
            get { return _deviceUid; }
            set
            {
                if (value != _deviceUid)
                {
                    _deviceUid = value;
                    NotifyPropertyChanged("DeviceUid");
                }
            }
        }

        /// <summary>
        /// DeviceFilesTransitStatus is left out of Equals and GetHashCode, so changing it during a
        /// transfer never alters equality or the hash.
        /// </summary>
        public double DeviceFilesTransitStatus
        {
            get { return _deviceFilesTransitStatus; }
            set
            {
                if (value != _deviceFilesTransitStatus)
                {
                    _deviceFilesTransitStatus = value;
                    NotifyPropertyChanged("DeviceFilesTransitStatus");
                }
            }
        }

        public string ForegroundColor
        {
            get { return _foregroundcolor; }
            set
            {
                if (value != _foregroundcolor)
                {
                    _foregroundcolor = value;
                    NotifyPropertyChanged("ForegroundColor");
                }
            }
        }

        /// <summary>
        /// The two error counters are plain ints that are set from outside; nothing in this class
        /// increments them, and neither counter takes part in equality.
        /// </summary>
        public int DuplicateFileErrorCount
        {
            get { return _duplicatefileerrorcount; }
            set
            {
                if (value != _duplicatefileerrorcount)
                {
                    _duplicatefileerrorcount = value;
                    NotifyPropertyChanged("DuplicateFileErrorCount");
                }
            }
        }

        public int UnknownErrorCount
        {
            get { return _unknownerrorcount; }
            set
            {
                if (value != _unknownerrorcount)
                {
                    _unknownerrorcount = value;
                    NotifyPropertyChanged("UnknownErrorCount");
                }
            }
        }

        public bool ShowToolTip
        {
            get { return _showtooltip; }
            set
            {
                if (value != _showtooltip)
                {
                    _showtooltip = value;
                    NotifyPropertyChanged("ShowToolTip");
                }
            }
        }

        private string _deviceFilesTransitMessage;
        public string DeviceFilesTransitMessage
        {
            get { return _deviceFilesTransitMessage; }
            set
            {
                if (value != _deviceFilesTransitMessage)
                {
                    _deviceFilesTransitMessage = value;
                    NotifyPropertyChanged("DeviceFilesTransitMessage");
                }
            }
        }

        private int _heightImageDeviceStatus;
        public int HeightImageDeviceStatus
        {
            get { return _heightImageDeviceStatus; }
            set
            {
                if (value != _heightImageDeviceStatus)
                {
                    _heightImageDeviceStatus = value;
                    NotifyPropertyChanged("HeightImageDeviceStatus");
                }
            }
        }

        /// <summary>
        /// Thickness is a struct whose != compares all four sides, so assigning a new Thickness
        /// with the same Left, Top, Right and Bottom values raises no event.
        /// </summary>
        private Thickness _marginImageDeviceStatus;
        public Thickness MarginImageDeviceStatus
        {
            get { return _marginImageDeviceStatus; }
            set
            {
                if (value != _marginImageDeviceStatus)
                {
                    _marginImageDeviceStatus = value;
                    NotifyPropertyChanged("MarginImageDeviceStatus");
                }
            }
        }

        private string _foregroundColorTransitMessage;
        public string ForegroundColorTransitMessage
        {
            get { return _foregroundColorTransitMessage; }
            set
            {
                if (value != _foregroundColorTransitMessage)
                {
                    _foregroundColorTransitMessage = value;
                    NotifyPropertyChanged("ForegroundColorTransitMessage");
                }
            }
        }

        /// <summary>
        /// Visibility fields start at the enum's default, Visibility.Visible, so these elements are
        /// visible until a setter changes them.
        /// </summary>
        private Visibility _visibilityDisplayStatus;
        public Visibility VisibilityDisplayStatus
        {
            get { return _visibilityDisplayStatus; }
            set
            {
                if (value != _visibilityDisplayStatus)
                {
                    _visibilityDisplayStatus = value;
                    NotifyPropertyChanged("VisibilityDisplayStatus");
                }
            }
        }

        private Visibility _visibilitySearchStatus;
        public Visibility VisibilitySearchStatus
        {
            get { return _visibilitySearchStatus; }
            set
            {
                if (value != _visibilitySearchStatus)
                {
                    _visibilitySearchStatus = value;
                    NotifyPropertyChanged("VisibilitySearchStatus");
                }
            }
        }

        private Visibility _visibilityErrorStatus;
        public Visibility VisibilityErrorStatus
        {
            get { return _visibilityErrorStatus; }
            set
            {
                if (value != _visibilityErrorStatus)
                {
                    _visibilityErrorStatus = value;
                    NotifyPropertyChanged("VisibilityErrorStatus");
                }
            }
        }

        private string _msgDisplayStatus;
        public string MsgDisplayStatus
        {
            get { return _msgDisplayStatus; }
            set
            {
                if (value != _msgDisplayStatus)
                {
                    _msgDisplayStatus = value;
                    NotifyPropertyChanged("MsgDisplayStatus");
                }
            }
        }

        private Visibility _visibilityDeviceFilesTransitStatus;
        public Visibility VisibilityDeviceFilesTransitStatus
        {
            get { return _visibilityDeviceFilesTransitStatus; }
            set
            {
                if (value != _visibilityDeviceFilesTransitStatus)
                {
                    _visibilityDeviceFilesTransitStatus = value;
                    NotifyPropertyChanged("VisibilityDeviceFilesTransitStatus");
                }
            }
        }

        /// <summary>
        /// This auto-property raises no PropertyChanged, so replacing the statistics object does
        /// not refresh bindings that point to it; only notifications raised by the object itself
        /// can do that.
        /// </summary>
        public IDeviceFileStatsModel DeviceFileStatisticsModel { get; set; }

        private bool _flagSearchAllSdkCompleted;
        private bool _flagSearchDaySdkCompleted;

        public string FWSerialNo
        {
            get { return _fwserialno; }
            set
            {
                if (value != _fwserialno)
                {
                    _fwserialno = value;
                    NotifyPropertyChanged("FWSerialNo");
                }
            }
        }
        public string FileSerialNo
        {
            get { return _fileserialno; }
            set
            {
                if (value != _fileserialno)
                {
                    _fileserialno = value;
                    NotifyPropertyChanged("FileSerialNo");
                }
            }
        }

        
        /// <summary>
        ///     Any time a property value changes, send notification to the world.
        /// </summary>
        /// <param name="property">Property that changed.</param>
        private void NotifyPropertyChanged(string property)
        {
            // PropertyChanged is null when no handler is subscribed, and this check prevents a
            // NullReferenceException when a property is set before any view has bound to the
            // object.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// WPF falls back to ToString when it shows this object without a template, so such a list
        /// displays DeviceId, and the item text is empty while DeviceId is null.
        /// </summary>
        public override string ToString()
        {
            return DeviceId;
        }

        /// <summary>
        /// The as cast turns any object that is not a DeviceFileViewModel, and null, into null,
        /// which the typed overload below then rejects with false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceFileViewModel);
        }

        /// <summary>
        /// After the checks below, two instances are equal when DeviceDrive, DeviceAssignee,
        /// DeviceUserId, DeviceUserUuId, DeviceStatus, DeviceId, DeviceHashId and DeviceUid all
        /// match; the string comparisons, both == and string.Equals, go by content and treat two
        /// nulls as equal.
        /// </summary>
        internal bool Equals(DeviceFileViewModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            // When both references point to the same instance, the check returns true at once
            // without comparing any field.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because of this exact runtime type check, an instance of a derived class is never
            // equal to a base instance, even when all eight compared values match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            //OMN - 757 : Removed the comparison for DeviceFilesTransitStatus and ProgressFilesTransitStatus as it keeps on changing every time

            return string.Equals(DeviceDrive, obj.DeviceDrive) &&
                   string.Equals(DeviceAssignee, obj.DeviceAssignee) && DeviceUserId == obj.DeviceUserId &&
                   DeviceUserUuId == obj.DeviceUserUuId && DeviceStatus == obj.DeviceStatus &&
                   string.Equals(DeviceId, obj.DeviceId) &&
                   DeviceHashId == obj.DeviceHashId && DeviceUid == obj.DeviceUid;
        }

        /// <summary>
        /// Uses an FNV-1 style hash, starting from the 32-bit offset basis and multiplying by the
        /// FNV prime before each XOR, over the same eight values that Equals compares, so equal
        /// objects always get equal hashes. All eight values are settable, so changing any of them
        /// while the object is a key in a dictionary or hash set moves it to a different bucket.
        /// </summary>
        public override int GetHashCode()
        {
            // Inside unchecked, the repeated multiplication wraps around in 32 bits instead of
            // throwing OverflowException, even when the project builds with checked arithmetic.
            unchecked
            {
                var hashCode = -2128831035;
                // A null string adds 0 to the XOR, so it leaves the product unchanged. Because
                // each step multiplies the previous result again, the order matters: swapping the
                // values of DeviceDrive and DeviceAssignee generally produces a different hash.
                hashCode = (hashCode * 16777619) ^ (DeviceDrive != null ? DeviceDrive.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (DeviceAssignee != null ? DeviceAssignee.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (DeviceUserId != null ? DeviceUserId.GetHashCode() : 0);
                // Guid is a value type, so no null check is needed here; Guid.Empty still adds its
                // own hash value.
                hashCode = (hashCode*16777619) ^ (DeviceUserUuId.GetHashCode());
                hashCode = (hashCode * 16777619) ^ (DeviceStatus != null ? DeviceStatus.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (DeviceId != null ? DeviceId.GetHashCode() : 0);
                // Int32.GetHashCode returns the int itself, so DeviceHashId and DeviceUid enter
                // the XOR unchanged.
                hashCode = (hashCode * 16777619) ^ (DeviceHashId.GetHashCode());
                hashCode = (hashCode * 16777619) ^ (DeviceUid.GetHashCode());
                // The result can be negative, because the multiplication wraps into the sign bit.
                return hashCode;
            }
        }
    }
}
