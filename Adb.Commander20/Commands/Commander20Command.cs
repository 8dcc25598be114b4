/*
 * Builds the text commands sent to the body camera. Each static property returns a new
 * Commander20Command whose Value is either a JSON message framed by "--start" and "--end" or a
 * plain shell or ADB command; "--end" is also the marker AdbTcpSocket waits for in replies.
 * Templates carry {0}-style placeholders that the properties leave unfilled, because they call the
 * constructor without arguments. Every construction writes Value to the Log4Net info log.
 */
using System.Linq;
using Allania.BodyCam.Sync.Engines.Log4Net;

namespace Adb.Commander20.Commands
{
    public class Commander20Command
    {
        /// <summary>
        /// Shared value spliced into the Login, WriteDeviceInfo and SyncDeviceLocaleTime texts, so
        /// changing it alters all three.
        /// </summary>
        private static readonly string PASSWORD = "123456";

        /// <summary>
        /// Formats only when arguments are given. With none, or with a null array, the template is
        /// stored as is, braces and placeholders included; with arguments, string.Format fills {0},
        /// {1} and so on and turns doubled braces into single ones.
        /// </summary>
        public Commander20Command(string value, params object[] paramsStrings)
        {
            if (paramsStrings == null || !paramsStrings.Any())
            {
                this.Value = value;
            }
            else
            {
                this.Value = string.Format(value, paramsStrings);
            }

            // Runs after Value is set, so the log shows the final text after any formatting.
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Commander20Command --> " + this.Value);
        }

        /// <summary>
        /// Settable, so the text can be replaced after construction; the constructor's formatting
        /// does not run again for it.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Names the admin account and PASSWORD; unlike the other framed messages, it has a space
        /// after "--start".
        /// </summary>
        public static Commander20Command Login
        {
            get { return new Commander20Command("--start {\"type\": \"login\", \"msg\": {\"name\": \"admin\", \"password\": \"" + PASSWORD + "\"}}--end"); }
        }

        /// <summary>
        /// msg 1 is a bare JSON number; SetMsdc sends the same message followed by a newline.
        /// </summary>
        public static Commander20Command MountUsb
        {
            get { return new Commander20Command("--start{\"msg\": 1,\"type\": \"switchUSB\"}--end"); }
        }

        public static Commander20Command FormatStorage
        {
            get { return new Commander20Command("--start{\"msg\": \"TF\",\"type\": \"formatting\"}--end"); }
        }

        public static Commander20Command FactoryReset
        {
            get { return new Commander20Command("--start{\"msg\": \"reset\",\"type\": \"factorySettings\"}--end"); }
        }

        /// <summary>
        /// {0} sits inside quotes, so whatever fills it is sent as a JSON string.
        /// </summary>
        public static Commander20Command SetDeviceId
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"setDeviceId\"}--end"); }
        }
        public static Commander20Command SetResolutionInfo
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"resolution\"}--end"); }
        }

        public static Commander20Command SetIrLEDInfo
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"irLED\"}--end"); }
        }

        public static Commander20Command SetGPSInfo
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"gpsSwitch\"}--end"); }
        }

        /// <summary>
        /// {0} is unquoted here, so the value lands as a raw JSON literal, such as a number or
        /// true/false.
        /// </summary>
        public static Commander20Command SetWIFIInfo
        {
            get { return new Commander20Command("--start{\"msg\": {0},\"type\": \"switchWiFi\"}--end"); }
        }

        public static Commander20Command SetFlightModeInfo
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"isFlight\"}--end"); }
        }
        public static Commander20Command SetWaterMarkInfo
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"isImage\"}--end"); }
        }

        /// <summary>
        /// The six placeholders map in order to current_resolution, irLED, gpsSwitch, switchWiFi,
        /// isFlight and isImage; {2} and {3} are unquoted raw literals, and the rest are quoted
        /// strings.
        /// </summary>
        public static Commander20Command SetAllDeviceInfo
        {
            get {
                return
                   new Commander20Command(
                       "--start{\"msg\":{\"current_resolution\":\"{0}\",\"irLED\":\"{1}\",\"gpsSwitch\":{2},\"switchWiFi\":{3},\"isFlight\":\"{4}\",\"isImage\":\"{5}\"},\"type\": \"setDeviceInfo\"}--end");
            }
        }

        public static Commander20Command SetBadgeId
        {
            get { return new Commander20Command("--start{\"msg\": \"{0}\",\"type\": \"setUserId\"}--end"); }
        }

        /// <summary>
        /// Plain Android settings command rather than a framed message; {0} is the value given to
        /// auto_time.
        /// </summary>
        public static Commander20Command SetAutoTimezone
        {
            get { return new Commander20Command("settings put global auto_time {0}"); }
        }

        /// <summary>
        /// Sets the persisted system time zone property, with {0} wrapped in double quotes.
        /// </summary>
        public static Commander20Command SetTimeZone
        {
            get { return new Commander20Command("setprop persist.sys.timezone \"{0}\""); }
        }

        /// <summary>
        /// Reads local DateTime.Now on each access and lays it out as month, day, hour, minute,
        /// four-digit year, a dot and seconds, so the stamp is only as fresh as the moment the
        /// property is read.
        /// </summary>
        public static Commander20Command SetCurrentTime
        {
            get { return new Commander20Command("--start{\"msg\":\"" + System.DateTime.Now.ToString("MMddHHmmyyyy.ss") + "\",\"type\": \"setTime\"}--end"); }
        }

        /// <summary>
        /// Sets the USB configuration property to adb alone.
        /// </summary>
        public static Commander20Command UnmountUsb
        {
            get { return new Commander20Command("setprop persist.sys.usb.config adb"); }
        }

        public static Commander20Command Broadcast
        {
            get { return new Commander20Command("shell am broadcast -a --ei port {0}"); }
        }
        /// <summary>
        /// Maps local TCP port {0} to port 9000 on the device.
        /// </summary>
        public static Commander20Command Forward
        {
            get { return new Commander20Command("forward tcp:{0} tcp:9000"); }
        }

        /// <summary>
        /// su -c runs the command as root; {0} follows "svc data".
        /// </summary>
        public static Commander20Command ToggleCellularData
        {
            get { return new Commander20Command("su -c svc data {0}"); }
        }

        public static Commander20Command GetCellularDataStatus
        {
            get { return new Commander20Command("su -c settings get global mobile_data"); }
        }

        public static Commander20Command ToggleDataRoaming
        {
            get { return new Commander20Command("su -c settings put global data_roaming {0}"); }
        }

        public static Commander20Command GetDataRoamingStatus
        {
            get { return new Commander20Command("su -c settings get global data_roaming"); }
        }

        /// <summary>
        /// Same text as GetDeviceInfo, with msg as the bare number 0.
        /// </summary>
        public static Commander20Command InitDevice
        {
            get
            {
                return new Commander20Command("--start{\"msg\": 0,\"type\": \"getDeviceInfo\"}--end");
            }
        }

        public static Commander20Command GetDevice
        {
            get
            {
                return new Commander20Command("--start{\"msg\": 0,\"type\": \"getDevice\"}--end");
            }
        }

        public static Commander20Command SetMsdc
        {
            get { return new Commander20Command("--start{\"msg\": 1,\"type\": \"switchUSB\"}--end\n"); }
        }

        public static Commander20Command GetDeviceInfo
        {
            get { return new Commander20Command("--start{\"msg\": 0,\"type\": \"getDeviceInfo\"}--end"); }
        }

        /// <summary>
        /// Not framed with --start/--end. The body placeholders {0} to {4} are serial, policeNo,
        /// policeName, groupNo and groupName. The doubled braces become single JSON braces only
        /// once the text passes through string.Format; read raw, Value keeps them doubled. The text
        /// ends in a newline.
        /// </summary>
        public static Commander20Command WriteDeviceInfo
        {
            get { return new Commander20Command("{{\"header\":{{\"version\":\"1.0\",\"id\":\"4\"}},\"body\":{{\"password\":\"" + PASSWORD + "\",\"serial\":\"{0}\",\"policeNo\":\"{1}\",\"policeName\":\"{2}\",\"groupNo\":\"{3}\",\"groupName\":\"{4}\"}}}}\n"); }
        }

        /// <summary>
        /// Same header/body layout and doubled braces as WriteDeviceInfo, with header id 5 and {0}
        /// as the Time field.
        /// </summary>
        public static Commander20Command SyncDeviceLocaleTime
        {
            get { return new Commander20Command("{{\"header\":{{\"version\":\"1.0\",\"id\":\"5\"}},\"body\":{{\"password\":\"" + PASSWORD + "\",\"Time\":\"{0}\"}}}}\n"); }
        }

    }
}
