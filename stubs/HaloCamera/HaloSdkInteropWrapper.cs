// Stand-in for the Halo camera and the camera maker's native SDK behind IHaloSdkInteropWrapper,
// which can't be had. It simulates one attached camera: values given through
// SetDeviceInformation come back through the get calls, a login is accepted only with the
// camera's current password, and the camera mounts after a login.
using Halo.Command;
using System;
using System.Collections.Generic;

namespace Halo.Wrapper
{
    internal class HaloSdkInteropWrapper : IHaloSdkInteropWrapper
    {
        /// <summary>
        /// The handle of the one simulated camera.
        /// </summary>
        internal const int CameraHandle = 1;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "DeviceId", "H000001" },
            { "UserId", "" },
            { "Password", "<device-admin-id>" },
            { "TimeData", DateTime.Now.ToString(HaloSdk.TimeDataFormat) }
        };

        private bool _connected;
        private bool _loggedIn;

        /// <summary>
        /// Whether the camera is plugged in; unplugging ends its connection.
        /// </summary>
        internal bool Attached { get; set; } = true;

        internal bool Mounted { get; private set; }

        public int GetFirstAvailableDevice()
        {
            if (!Attached)
            {
                _connected = _loggedIn = Mounted = false;
            }
            return Attached ? CameraHandle : -1;
        }

        public bool ConnectToDevice(int deviceId)
        {
            _connected = Attached && deviceId == CameraHandle;
            return _connected;
        }

        public bool DeviceLogin(int deviceId, string password)
        {
            _loggedIn = IsConnected(deviceId) && password == (string)_values["Password"];
            return _loggedIn;
        }

        public bool Mount(int deviceId)
        {
            Mounted = IsReady(deviceId);
            return Mounted;
        }

        public string GetDeviceInformation(int deviceId, HaloGetCommand command)
        {
            var value = Get(deviceId, command);
            return value as string ?? (value is int[] time ? new DateTime(time[0], time[1], time[2], time[3], time[4], time[5]).ToString(HaloSdk.TimeDataFormat) : value?.ToString());
        }

        public bool GetDeviceFlagInformation(int deviceId, HaloGetCommand command)
        {
            return Get(deviceId, command) as bool? ?? false;
        }

        public int GetDeviceIndexInformation(int deviceId, HaloGetCommand command)
        {
            return Get(deviceId, command) as int? ?? -1;
        }

        public bool SetDeviceInformation(int deviceId, HaloSetCommand command, string deviceInformation)
        {
            return Set(deviceId, command, deviceInformation);
        }

        public bool SetDeviceInformation(int deviceId, HaloSetCommand command, int[] deviceInformation)
        {
            return command == HaloSetCommand.SetTimeData && deviceInformation.Length == 6 && Set(deviceId, command, deviceInformation);
        }

        public bool SetDeviceInformation(int deviceId, HaloSetCommand command, bool flag)
        {
            return Set(deviceId, command, flag);
        }

        public bool SetDeviceInformation(int deviceId, HaloSetCommand command, int deviceInformation)
        {
            return Set(deviceId, command, deviceInformation);
        }

        private bool IsConnected(int deviceId)
        {
            return _connected && Attached && deviceId == CameraHandle;
        }

        private bool IsReady(int deviceId)
        {
            return IsConnected(deviceId) && _loggedIn;
        }

        /// <summary>
        /// A get command reads what the set command of the same name stored: GetPreRec what
        /// SetPreRec stored.
        /// </summary>
        private object Get(int deviceId, HaloGetCommand command)
        {
            object value;
            return IsReady(deviceId) && _values.TryGetValue(command.ToString().Substring(3), out value) ? value : null;
        }

        private bool Set(int deviceId, HaloSetCommand command, object value)
        {
            if (!IsReady(deviceId) || command == HaloSetCommand.SendPassword || command == HaloSetCommand.SetExit)
            {
                return false;
            }
            _values[command.ToString().Substring(3)] = value;
            return true;
        }
    }
}
