// Replacement for the SharpAdbClient package, which the registry does not serve. It holds only the
// members that Adb.Commander20 calls, and speaks adb's host protocol over TCP to the adb server on
// 127.0.0.1:5037: each request is sent with its length in four hex digits in front, and the server
// answers OKAY or FAIL (FAIL followed by a length-prefixed message).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SharpAdbClient
{
    /// <summary>
    /// Kept in the order of Adb.Commander20's AdbDeviceState, which is cast from these values.
    /// </summary>
    public enum DeviceState
    {
        Recovery,
        BootLoader,
        Offline,
        Online,
        Download,
        Device,
        Unknown
    }

    public class DeviceData
    {
        public string Serial { get; set; }
        public DeviceState State { get; set; }

        /// <summary>
        /// Reads one line of the server's device list, "serial&lt;TAB&gt;state".
        /// </summary>
        internal static DeviceData FromLine(string line)
        {
            var parts = line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            DeviceState state;
            if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out state))
            {
                state = DeviceState.Unknown;
            }
            return new DeviceData { Serial = parts[0], State = state };
        }

        internal static List<DeviceData> FromList(string list)
        {
            return list.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.Trim().Length > 0).Select(FromLine).ToList();
        }

        public override string ToString()
        {
            return Serial;
        }
    }

    public class DeviceDataEventArgs : EventArgs
    {
        public DeviceDataEventArgs(DeviceData device)
        {
            Device = device;
        }

        public DeviceData Device { get; private set; }
    }

    public class AdbException : Exception
    {
        public AdbException(string message) : base(message)
        {
        }
    }

    public interface IShellOutputReceiver
    {
        void AddOutput(string line);
        void Flush();
    }

    /// <summary>
    /// Collects a shell command's output lines; ToString gives them back.
    /// </summary>
    public class ConsoleOutputReceiver : IShellOutputReceiver
    {
        private readonly StringBuilder _output = new StringBuilder();

        public void AddOutput(string line)
        {
            _output.AppendLine(line);
        }

        public void Flush()
        {
        }

        public override string ToString()
        {
            return _output.ToString();
        }
    }

    public interface IAdbSocket : IDisposable
    {
        EndPoint EndPoint { get; }
        void SendAdbRequest(string request);
        void ReadAdbResponse();
        string ReadString();
        string ReadToEnd();
    }

    /// <summary>
    /// One connection to the adb server, opened by the constructor.
    /// </summary>
    public class AdbSocket : IAdbSocket
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;

        public AdbSocket(EndPoint endPoint)
        {
            EndPoint = endPoint;
            var ipEndPoint = (IPEndPoint)endPoint;
            _client = new TcpClient();
            _client.Connect(ipEndPoint.Address, ipEndPoint.Port);
            _stream = _client.GetStream();
        }

        public EndPoint EndPoint { get; private set; }

        public void SendAdbRequest(string request)
        {
            var body = Encoding.UTF8.GetBytes(request);
            var message = Encoding.ASCII.GetBytes(body.Length.ToString("X4")).Concat(body).ToArray();
            _stream.Write(message, 0, message.Length);
        }

        public void ReadAdbResponse()
        {
            var status = Encoding.ASCII.GetString(ReadExactly(4));
            if (status == "OKAY")
            {
                return;
            }
            throw new AdbException(status == "FAIL" ? ReadString() : "Unexpected adb reply " + status);
        }

        public string ReadString()
        {
            var length = Convert.ToInt32(Encoding.ASCII.GetString(ReadExactly(4)), 16);
            return Encoding.UTF8.GetString(ReadExactly(length));
        }

        public string ReadToEnd()
        {
            using (var reader = new StreamReader(_stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new AdbException("The adb server closed the connection.");
                }
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            _client.Close();
        }
    }

    public class AdbServerStatus
    {
        public bool IsRunning { get; set; }
        public Version Version { get; set; }

        public override string ToString()
        {
            return IsRunning ? "running, version " + Version : "not running";
        }
    }

    public enum StartServerResult
    {
        AlreadyRunning,
        Started
    }

    public interface IAdbServer
    {
        AdbServerStatus GetStatus();
        StartServerResult StartServer(string adbPath, bool restartServerIfNewer);
    }

    public class AdbServer : IAdbServer
    {
        public static readonly IPEndPoint DefaultEndPoint = new IPEndPoint(IPAddress.Loopback, 5037);

        public AdbServerStatus GetStatus()
        {
            try
            {
                using (var socket = new AdbSocket(DefaultEndPoint))
                {
                    socket.SendAdbRequest("host:version");
                    socket.ReadAdbResponse();
                    return new AdbServerStatus { IsRunning = true, Version = new Version(1, 0, Convert.ToInt32(socket.ReadString(), 16)) };
                }
            }
            catch (SocketException)
            {
                return new AdbServerStatus { IsRunning = false };
            }
        }

        public StartServerResult StartServer(string adbPath, bool restartServerIfNewer)
        {
            if (GetStatus().IsRunning)
            {
                return StartServerResult.AlreadyRunning;
            }
            // restartServerIfNewer is ignored here and a running server is always kept, whereas
            // SharpAdbClient restarts the server when the adb at adbPath is newer.
            new AdbCommandLineClient(adbPath).StartServer();
            return StartServerResult.Started;
        }
    }

    public interface IAdbCommandLineClient
    {
        void StartServer();
    }

    /// <summary>
    /// Runs the adb program itself.
    /// </summary>
    public class AdbCommandLineClient : IAdbCommandLineClient
    {
        private readonly string _adbPath;

        public AdbCommandLineClient(string adbPath)
        {
            if (!File.Exists(adbPath))
            {
                throw new FileNotFoundException("adb was not found.", adbPath);
            }
            _adbPath = adbPath;
        }

        public void StartServer()
        {
            using (var process = Process.Start(new ProcessStartInfo(_adbPath, "start-server") { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
            }
        }
    }

    public interface IAdbClient
    {
        List<DeviceData> GetDevices();
        void ExecuteRemoteCommand(string command, DeviceData device, IShellOutputReceiver receiver);
        int CreateForward(DeviceData device, int localPort, int remotePort);
        void KillAdb();
    }

    public class AdbClient : IAdbClient
    {
        public static IAdbClient Instance { get; set; } = new AdbClient(AdbServer.DefaultEndPoint);

        private readonly EndPoint _endPoint;

        public AdbClient(EndPoint endPoint)
        {
            _endPoint = endPoint;
        }

        public List<DeviceData> GetDevices()
        {
            using (var socket = new AdbSocket(_endPoint))
            {
                socket.SendAdbRequest("host:devices");
                socket.ReadAdbResponse();
                return DeviceData.FromList(socket.ReadString());
            }
        }

        public void ExecuteRemoteCommand(string command, DeviceData device, IShellOutputReceiver receiver)
        {
            using (var socket = new AdbSocket(_endPoint))
            {
                socket.SendAdbRequest("host:transport:" + device.Serial);
                socket.ReadAdbResponse();
                socket.SendAdbRequest("shell:" + command);
                socket.ReadAdbResponse();
                // The output goes to the receiver only after the command has ended and the server
                // has closed the connection, whereas SharpAdbClient passes each line on as it is
                // read.
                foreach (var line in socket.ReadToEnd().Split('\n'))
                {
                    if (line.Length > 0)
                    {
                        receiver.AddOutput(line.TrimEnd('\r'));
                    }
                }
                receiver.Flush();
            }
        }

        /// <summary>
        /// Gives 0 once the server has made the forward; a refusal throws AdbException.
        /// </summary>
        public int CreateForward(DeviceData device, int localPort, int remotePort)
        {
            using (var socket = new AdbSocket(_endPoint))
            {
                socket.SendAdbRequest($"host-serial:{device.Serial}:forward:tcp:{localPort};tcp:{remotePort}");
                socket.ReadAdbResponse();
                socket.ReadAdbResponse();
                // Always 0 here, even when localPort is 0, for which SharpAdbClient gives back the
                // port the server chose.
                return 0;
            }
        }

        public void KillAdb()
        {
            using (var socket = new AdbSocket(_endPoint))
            {
                socket.SendAdbRequest("host:kill");
                socket.ReadAdbResponse();
            }
        }
    }

    public interface IDeviceMonitor
    {
        event EventHandler<DeviceDataEventArgs> DeviceConnected;
        event EventHandler<DeviceDataEventArgs> DeviceDisconnected;
        void Start();
    }

    /// <summary>
    /// Follows the server's track-devices list on a background thread and raises an event for
    /// each device that comes or goes. A later Start after the connection was lost connects anew.
    /// </summary>
    public class DeviceMonitor : IDeviceMonitor
    {
        public event EventHandler<DeviceDataEventArgs> DeviceConnected;
        public event EventHandler<DeviceDataEventArgs> DeviceDisconnected;

        private IAdbSocket _socket;
        private Thread _thread;
        private List<DeviceData> _devices = new List<DeviceData>();

        public DeviceMonitor(IAdbSocket socket)
        {
            _socket = socket;
        }

        public void Start()
        {
            if (_thread != null && _thread.IsAlive)
            {
                return;
            }
            if (_thread != null)
            {
                _socket = new AdbSocket(_socket.EndPoint);
            }
            var socket = _socket;
            _thread = new Thread(() => Monitor(socket)) { IsBackground = true, Name = "adb device monitor" };
            _thread.Start();
        }

        private void Monitor(IAdbSocket socket)
        {
            try
            {
                socket.SendAdbRequest("host:track-devices");
                socket.ReadAdbResponse();
                // Only devices that appear or vanish raise an event; a device that stays but
                // changes state, say from offline to device, raises nothing here, whereas
                // SharpAdbClient raises DeviceChanged for it.
                while (true)
                {
                    var devices = DeviceData.FromList(socket.ReadString());
                    foreach (var gone in _devices.Where(d => !devices.Any(n => n.Serial == d.Serial)))
                    {
                        DeviceDisconnected?.Invoke(this, new DeviceDataEventArgs(gone));
                    }
                    foreach (var come in devices.Where(n => !_devices.Any(d => d.Serial == n.Serial)))
                    {
                        DeviceConnected?.Invoke(this, new DeviceDataEventArgs(come));
                    }
                    _devices = devices;
                }
            }
            catch (Exception)
            {
                // The server went away; Start connects again.
                socket.Dispose();
            }
        }
    }
}

namespace SharpAdbClient.DeviceCommands
{
    public static class DeviceExtensions
    {
        public static void ExecuteShellCommand(this DeviceData device, string command, IShellOutputReceiver receiver)
        {
            AdbClient.Instance.ExecuteRemoteCommand(command, device, receiver);
        }
    }
}
