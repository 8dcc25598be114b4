// Stand-in for the adb server and for the Commander 20 camera behind it: both are a server that
// commands devices and a device, which are not rebuilt here. It listens on 127.0.0.1:5037 and
// answers the host requests that the SharpAdbClient replacement sends (version, devices,
// track-devices, transport then shell, forward, kill) for one camera whose serial number it is
// given. The camera's shell settings and its own settings are kept in memory; a forward listens
// on its local port and answers the camera's --start{...}--end messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AdbServerStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var server = new AdbServer(args.Length > 0 ? args[0] : "C20STANDIN");
            server.Start();
            Console.WriteLine("adb stand-in listening on 127.0.0.1:5037 with camera " + server.Serial);
            server.Stopped.WaitOne();
        }
    }

    public class AdbServer
    {
        public const int Port = 5037;

        /// <summary>
        /// Camera message types that set one value, and the setting each one stores.
        /// </summary>
        private static readonly Dictionary<string, string> SettingOfMessage = new Dictionary<string, string>
        {
            { "setDeviceId", "DeviceId" }, { "setUserId", "UserId" }, { "resolution", "Current_Resolution" },
            { "current_resolution", "Current_Resolution" }, { "irLED", "IrLED" }, { "gpsSwitch", "GpsSwitch" },
            { "switchWiFi", "SwitchWifi" }, { "isFlight", "IsFlight" }, { "isImage", "IsImage" }
        };

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, Port);
        private readonly Dictionary<int, TcpListener> _forwards = new Dictionary<int, TcpListener>();
        private readonly List<NetworkStream> _trackers = new List<NetworkStream>();
        private bool _plugged = true;

        public AdbServer(string serial)
        {
            Serial = serial;
            Camera = new JObject
            {
                ["serialId"] = serial, ["DeviceId"] = "", ["UserId"] = "", ["GpsSwitch"] = "0", ["IrLED"] = "0",
                ["SwitchWifi"] = "0", ["IsFlight"] = "0", ["IsImage"] = "0", ["Current_Resolution"] = "1080P",
                ["resolution"] = new JArray("1080P", "720P", "VGA")
            };
        }

        public string Serial { get; private set; }

        /// <summary>
        /// The camera's own settings, as getDeviceInfo gives them back.
        /// </summary>
        public JObject Camera { get; private set; }

        /// <summary>
        /// What settings put, setprop and svc stored on the camera's shell.
        /// </summary>
        public Dictionary<string, string> Shell { get; } = new Dictionary<string, string>();

        public bool Mounted { get; set; }

        public ManualResetEvent Stopped { get; } = new ManualResetEvent(false);

        /// <summary>
        /// Plugging the camera in or out tells every track-devices listener.
        /// </summary>
        public bool Plugged
        {
            get { return _plugged; }
            set
            {
                _plugged = value;
                lock (_trackers)
                {
                    foreach (var tracker in _trackers.ToArray())
                    {
                        try { Send(tracker, "", DeviceList()); } catch (IOException) { _trackers.Remove(tracker); }
                    }
                }
            }
        }

        public void Start()
        {
            Stopped.Reset();
            _listener.Start();
            new Thread(() => Accept(_listener, Serve)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_forwards)
            {
                foreach (var forward in _forwards.Values)
                {
                    forward.Stop();
                }
                _forwards.Clear();
            }
            lock (_trackers)
            {
                _trackers.ForEach(t => t.Close());
                _trackers.Clear();
            }
            Stopped.Set();
        }

        private static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => { try { serve(client); } catch (Exception) { } finally { client.Close(); } }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private string DeviceList()
        {
            return _plugged ? Serial + "\tdevice\n" : "";
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var request = ReadRequest(stream);
            if (request == "host:version")
            {
                Send(stream, "OKAY", "0029");
            }
            else if (request == "host:devices")
            {
                Send(stream, "OKAY", DeviceList());
            }
            else if (request == "host:track-devices")
            {
                lock (_trackers)
                {
                    Send(stream, "OKAY", DeviceList());
                    _trackers.Add(stream);
                }
                stream.ReadByte();
            }
            else if (request == "host:kill")
            {
                Send(stream, "OKAY", null);
                Stop();
            }
            else if (request == "host:transport:" + Serial && _plugged)
            {
                Send(stream, "OKAY", null);
                var shell = ReadRequest(stream);
                // Only the few commands RunShell recognises have any effect, and am broadcast only
                // returns a completion text without delivering an intent; any other command gets a
                // not-found line, where a real device shell would run it.
                var output = Encoding.UTF8.GetBytes(RunShell(shell.Substring(shell.IndexOf(':') + 1)));
                Send(stream, "OKAY", null);
                stream.Write(output, 0, output.Length);
            }
            else if (request.StartsWith("host-serial:" + Serial + ":forward:tcp:") && _plugged)
            {
                // Only the local port is read and the remote part after ';' is ignored; the local
                // port is then answered here, whereas a real adb forward relays each connection to
                // that remote port on the device.
                var local = int.Parse(request.Split(':')[4].Split(';')[0]);
                Forward(local);
                Send(stream, "OKAY", null);
                Send(stream, "OKAY", null);
            }
            else
            {
                Send(stream, "FAIL", "device '" + Serial + "' not found or unknown request");
            }
        }

        private void Forward(int port)
        {
            lock (_forwards)
            {
                if (_forwards.ContainsKey(port))
                {
                    return;
                }
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                _forwards[port] = listener;
                new Thread(() => Accept(listener, ServeCamera)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Runs one command on the camera's shell and gives its output.
        /// </summary>
        private string RunShell(string command)
        {
            var words = command.Split(' ').Where(w => w.Length > 0).Select(w => w.Trim('"')).ToList();
            while (words.Count > 0 && (words[0] == "shell" || words[0] == "su" || words[0] == "-c"))
            {
                words.RemoveAt(0);
            }
            var verb = string.Join(" ", words.Take(2));
            lock (Shell)
            {
                if (verb == "am broadcast")
                {
                    return "Broadcasting: Intent { act=" + string.Join(" ", words.Skip(2)) + " }\nBroadcast completed: result=0\n";
                }
                if (verb.StartsWith("settings put") && words.Count == 5)
                {
                    Shell[words[3]] = words[4];
                    return "";
                }
                if (verb.StartsWith("settings get") && words.Count == 4)
                {
                    string value;
                    return (Shell.TryGetValue(words[3], out value) ? value : "null") + "\n";
                }
                if (words.Count == 3 && words[0] == "setprop")
                {
                    Shell[words[1]] = words[2];
                    return "";
                }
                if (words.Count == 3 && verb == "svc data")
                {
                    Shell["mobile_data"] = words[2] == "enable" ? "1" : "0";
                    return "";
                }
            }
            return "/system/bin/sh: " + command + ": not found\n";
        }

        /// <summary>
        /// Answers one camera message on a forwarded port.
        /// </summary>
        private void ServeCamera(TcpClient client)
        {
            var buffer = new byte[client.ReceiveBufferSize];
            var text = Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
            var start = text.IndexOf('{');
            var end = text.LastIndexOf('}');
            if (start < 0 || end < start)
            {
                return;
            }
            var message = JObject.Parse(text.Substring(start, end - start + 1));
            var reply = Encoding.ASCII.GetBytes(Answer(message));
            // A camera's reply can come in several TCP segments; this one sends it in two.
            client.NoDelay = true;
            client.GetStream().Write(reply, 0, reply.Length / 2);
            Thread.Sleep(20);
            client.GetStream().Write(reply, reply.Length / 2, reply.Length - reply.Length / 2);
        }

        private string Answer(JObject message)
        {
            lock (Camera)
            {
                var type = (string)message["type"];
                var msg = message["msg"];
                string setting;
                if (message["header"] != null)
                {
                    // The header-and-body form: id 5 sets the clock, id 4 writes the officer data.
                    foreach (var field in ((JObject)message["body"]).Properties().Where(p => p.Name != "password"))
                    {
                        Camera[field.Name] = field.Value;
                    }
                }
                else if (type == "getDeviceInfo" || type == "getDevice")
                {
                    return "--start" + Camera.ToString(Newtonsoft.Json.Formatting.None) + "--end";
                }
                else if (type == "setDeviceInfo")
                {
                    foreach (var field in ((JObject)msg).Properties())
                    {
                        Camera[SettingOfMessage[field.Name]] = field.Value.ToString();
                    }
                }
                else if (SettingOfMessage.TryGetValue(type, out setting))
                {
                    Camera[setting] = msg.ToString();
                }
                else if (type == "switchUSB")
                {
                    Mounted = (int)msg == 1;
                }
                else if (type == "setTime")
                {
                    Camera["Time"] = msg.ToString();
                }
                else if (type == "login")
                {
                    return "--start{\"type\":\"login\",\"status\":" + ((string)msg["password"] == "123456" ? "true" : "false") + "}--end";
                }
                else if (type != "formatting" && type != "factorySettings")
                {
                    return "--start{\"type\":\"" + type + "\",\"status\":false}--end";
                }
                return "--start{\"type\":\"" + type + "\",\"status\":true}--end";
            }
        }

        private static string ReadRequest(NetworkStream stream)
        {
            var length = Convert.ToInt32(Encoding.ASCII.GetString(ReadExactly(stream, 4)), 16);
            return Encoding.UTF8.GetString(ReadExactly(stream, length));
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("closed");
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Writes a status (if any) and a length-prefixed body (if any).
        /// </summary>
        private static void Send(NetworkStream stream, string status, string body)
        {
            var text = status + (body == null ? "" : Encoding.UTF8.GetByteCount(body).ToString("X4") + body);
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
