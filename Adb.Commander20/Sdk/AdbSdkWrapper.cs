/*
 * Controls Android devices through a local adb server and a TCP command service reached through
 * adb port forwards. StartService launches adb if needed and starts a device monitor, whose
 * connect and disconnect callbacks are raised again as this class's own events. Most device
 * operations follow the same path: look the device up by serial, run a broadcast shell command
 * that names device port 9000, forward a local port to that device port, send a text command over
 * loopback, then step the shared port counter back. GetDeviceInformation and the Set* methods also
 * store the forwarded port in _currentPort, which the parameterless commands (MountDevice,
 * FormatDevice, FactoryReset, Login, GetDevice, SyncTime, SyncDeviceLocaleTimeWithAdb) then reuse,
 * so one of those methods must run first. Cellular, roaming and time-zone changes go through shell
 * or root commands instead, and GetFiles reads removable drives on the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Adb.Commander20.Base;
using Adb.Commander20.Commands;
using Newtonsoft.Json;
using SharpAdbClient;
using Allania.BodyCam.Sync.Engines.Log4Net;
using TimeZoneConverter;

namespace Adb.Commander20.Sdk
{
    /// <summary>
    /// The class takes no locks: the port counter and _currentPort are plain fields, so two
    /// operations running at once can step the counter between each other's Forward and decrement
    /// and overwrite each other's port.
    /// </summary>
    public class AdbSdkWrapper : IAdbSdkWrapper
    {
        #region Properties
        /// <summary>
        /// Raised from the device monitor callbacks with the device serial and the mapped state;
        /// nothing is raised until StartService has attached those callbacks, and the
        /// null-conditional invoke makes an event with no subscribers a no-op.
        /// </summary>
        public event DeviceDetectionHandle DeviceConnected;
        public event DeviceDetectionHandle DeviceDisconnected;

        /// <summary>
        /// Checked with GetStatus before every forwarded operation; StartService also uses it to
        /// launch adb when the server is not running.
        /// </summary>
        private readonly IAdbServer _adbServer;
        /// <summary>
        /// Runs plain adb, shell and root commands for the private Execute* helpers.
        /// </summary>
        private readonly ICommandExecution _adbCommandExecution;
        /// <summary>
        /// Sends a text command to a loopback endpoint and returns the reply; every TCP command in
        /// this class goes through it.
        /// </summary>
        private readonly IAdbTcpSocket _adbTcpSocket;

        /// <summary>
        /// Created once by StartService and kept, so a later restart reuses the same monitor
        /// instead of building a second one.
        /// </summary>
        private IDeviceMonitor _deviceMonitor;
        /// <summary>
        /// Set to AdbClient.Instance in StartService; until then it is null, and GetDevices turns
        /// the resulting exception into a null result.
        /// </summary>
        private IAdbClient _adbClient;

        /// <summary>
        /// Folder under the application base directory from which StartService launches adb.exe.
        /// </summary>
        private readonly string ADB_TOOLS_PATH = "Tools";
        /// <summary>
        /// Device-side port: passed to the broadcast shell command and used as the remote end of
        /// every forward.
        /// </summary>
        private readonly int ADB_DEFAULT_PORT = 9000;
        /// <summary>
        /// Base of the local forward ports. Forward adds one before using it and each caller
        /// subtracts one afterwards, so from 8000 every successful operation forwards local port
        /// 8001 and leaves the counter at 8000 again.
        /// </summary>
        private int _deviceForwardPort = 8000;

        /// <summary>
        /// Local port of the most recent forward made by GetDeviceInformation or a Set* method; it
        /// is 0 before any of them has run and -1 after one whose Forward failed.
        /// </summary>
        private int _currentPort;

        /// <summary>
        /// Entries are matched by SerialId in RemoveDevice.
        /// </summary>
        private List<Commander20MappingInfo> listCommander20Device;

        #endregion

        #region Constructor
        /// <summary>
        /// Exceptions are logged and not rethrown, so the caller receives an object even when setup
        /// stopped part-way, with the helpers created after the failing step left null.
        /// </summary>
        public AdbSdkWrapper()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"AdbSdkWrapper -->> constructor created. ");
            try
            {
                _adbServer = new AdbServer();
                _adbCommandExecution = new AdbCommandExecution();
                _adbTcpSocket = new AdbTcpSocket();
                listCommander20Device=new List<Commander20MappingInfo>();
                // Runs last because it needs _adbServer, which is created above.
                StartService();
               
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"AdbSdkWrapper -->> "+ex.Message+ex.StackTrace+ex.InnerException);
            }

        }
        /// <summary>
        /// Removes every entry with that SerialId and returns true whether or not any entry
        /// matched.
        /// </summary>
        public bool RemoveDevice(string serialId)
        {
            listCommander20Device.RemoveAll(d=>d.SerialId.Equals(serialId));
            return true;
        }
        public void ConnectMtpDevice(string deviceGUId)
        {
        }

        public void DisConnectMtpDevice()
        {
        }
        /// <summary>
        /// An empty or null serial throws InvalidDataException before the try, so it reaches the
        /// caller; every other failure is logged and returns false. This method does not store the
        /// forwarded port in _currentPort, so the parameterless commands do not use it.
        /// </summary>
        public bool InitDevice(string deviceSerialNumber)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"InitDevice -->" + deviceSerialNumber);
            if (string.IsNullOrEmpty(deviceSerialNumber))
            {
                throw new InvalidDataException("deviceSerialNumber cannot be null.");
            }

            try
            {
                // The server is only checked here, not started; a stopped server makes the method
                // return false.
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(deviceSerialNumber);

                    if (device != null)
                    {
                        
                        // Forward runs only after the broadcast reports output, so a failed
                        // broadcast consumes no port number.
                        if (Broadcast(device))
                        {
                            // Forward returns -1 on failure; the init command then fails and
                            // InitDevice returns false.
                            int localPort = Forward(device);
                            // The && skips the SetMsdc command when the init command fails, and
                            // the method returns true only when both commands were sent without an
                            // exception.
                            bool initialized = StartDeviceTcpCommunicate(localPort) && SetMsdcTcpCommunicate(localPort);
                            // Steps the counter back so the next operation forwards the same local
                            // port: 8000 becomes 8001 in Forward and returns to 8000 here. If a
                            // send throws before this line, the catch skips it and the next
                            // Forward uses a port one higher.
                            this._deviceForwardPort--;
                            return initialized;
                        }
                    }
                }

                return false;

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"InitDevice -->> " + ex.Message + ex.StackTrace + ex.InnerException);

                return false;
            }
        }

        /// <summary>
        /// Same sequence as InitDevice but sends only the init command, leaving out the SetMsdc
        /// command.
        /// </summary>
        public bool InitDeviceWithOutMounted(string deviceSerialNumber)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"InitDevice -->" + deviceSerialNumber);

            if (string.IsNullOrEmpty(deviceSerialNumber))
            {
                throw new InvalidDataException("deviceSerialNumber cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(deviceSerialNumber);

                    if (device != null)
                    {

                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            bool initialized = StartDeviceTcpCommunicate(localPort);
                            this._deviceForwardPort--;
                            return initialized;
                        }
                    }
                }

                return false;

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"InitDevice -->> " + ex.Message + ex.StackTrace + ex.InnerException);

                return false;
            }
        }

        /// <summary>
        /// Uses the port stored by the last GetDeviceInformation or Set* call. There is no try, so
        /// a socket exception, or the ArgumentOutOfRangeException that IPEndPoint throws when
        /// _currentPort is -1, reaches the caller; the reply is ignored and the result is always
        /// true.
        /// </summary>
        public bool MountDevice()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"MountDevice -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);

            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.MountUsb.Value);
            return true;
         
        }
        
        /// <summary>
        /// Same pattern as MountDevice with the FormatStorage command, sent to the stored port.
        /// </summary>
        public bool FormatDevice()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"FormatDevice -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.FormatStorage.Value);
            return true;
        }
        
        /// <summary>
        /// Same pattern as MountDevice with the FactoryReset command, sent to the stored port.
        /// </summary>
        public bool FactoryReset()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"FactoryReset -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.FactoryReset.Value);
            return true;
         
        }
        
        /// <summary>
        /// The check guards DeviceId, but the device is looked up by serialId, so a serial that
        /// matches no listed device returns false. A null cmd20Information fails with
        /// NullReferenceException on the log line, before the check.
        /// </summary>
        public bool SetAllDeviceInformation(Commander20Information cmd20Information)
        {
           
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetAllDeviceInformation -->" + cmd20Information.DeviceId);
           if (string.IsNullOrEmpty(cmd20Information.DeviceId))
           {
                throw new InvalidDataException("DeviceId cannot be null.");
           }

           try
           {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            // Kept after the method returns for the parameterless commands. If
                            // Forward returned -1, the IPEndPoint on the next line throws
                            // ArgumentOutOfRangeException, the catch returns false, the counter is
                            // not stepped back, and _currentPort stays -1.
                            _currentPort=localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);

                            // Each placeholder from {0} to {5} is filled by plain text
                            // replacement; String.Replace with a null value deletes the
                            // placeholder, so a null Current_Resolution leaves nothing where {0}
                            // stood.
                            string commandForSetAll = Commander20Command.SetAllDeviceInfo.Value.Replace("{0}",cmd20Information.Current_Resolution);
                            commandForSetAll= commandForSetAll.Replace("{1}", cmd20Information.IrLED);
                            commandForSetAll = commandForSetAll.Replace("{2}",cmd20Information.GpsSwitch);
                            commandForSetAll = commandForSetAll.Replace("{3}", cmd20Information.SwitchWifi);
                            commandForSetAll = commandForSetAll.Replace("{4}",cmd20Information.IsFlight);
                            commandForSetAll = commandForSetAll.Replace("{5}", cmd20Information.IsImage);

                            // The reply is not read; success means only that the command was sent
                            // without an exception.
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, commandForSetAll);
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, " SetAllDeviceInformation -->" + ex.Message + ex.StackTrace);
             }

            return false;
        }
        
        /// <summary>
        /// Sends the Login command to the stored port; it has no try and returns true whatever the
        /// reply.
        /// </summary>
        public bool Login()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Login -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.Login.Value);
            return true;
         
        }
        
        /// <summary>
        /// Sends the GetDevice command to the stored port and discards the reply; not to be
        /// confused with the private GetDevice(string), which looks up a device.
        /// </summary>
        public void GetDevice()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDevice -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.GetDevice.Value);
         
        }
        
        /// <summary>
        /// Sends the host's current time to _currentPort.
        /// </summary>
        public void SyncTime()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SyncTime -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetCurrentTime.Value);
        }
        /// <summary>
        /// StartService launches adb only when it is not running, reuses the existing monitor and
        /// starts it again, so this also brings adb back after StopAdbService.
        /// </summary>
        public void RestartAdbService()
        {
           
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"RestartAdbService");
            StartService();
        }
        /// <summary>
        /// KillAdb stops the adb server process, which ends adb access for every program on this
        /// host until it is started again.
        /// </summary>
        public void StopAdbService()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StopAdbService");  
            StopService();
        }
        /// <summary>
        /// There is no server-running check here. A missing device returns without any message, and
        /// the flag becomes the text "enable" or "disable" for the root command.
        /// </summary>
        public void UpdateCellularData(string deviceSerialNumber, bool status)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"UpdateCellularData -->> {deviceSerialNumber} / {status}");
            DeviceData device = GetDevice(deviceSerialNumber);
            if (device == null)
            {
                return;
            }
            string cellularDataStatus = status ? "enable" : "disable";
            ExecuteRemoteRootCommand(device, new Commander20Command(Commander20Command.ToggleCellularData.Value, cellularDataStatus));


        }
        /// <summary>
        /// Same pattern as UpdateCellularData, but the flag is passed as "1" or "0".
        /// </summary>
        public void UpdateMobileDataRoaming(string deviceSerialNumber, bool status)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"UpdateMobileDataRoaming --> {deviceSerialNumber} / {status}");
            DeviceData device = GetDevice(deviceSerialNumber);
            if (device == null)
            {
                return;
            }
            string editedstatus = status ? "1" : "0";
            ExecuteRemoteRootCommand(device, new Commander20Command(Commander20Command.ToggleDataRoaming.Value, editedstatus));
        }
        
        /// <summary>
        /// Returns null for a stopped server, a missing device, a failed broadcast or any
        /// exception, including a reply that cannot be parsed.
        /// </summary>
        public Commander20Information GetDeviceInformation(string deviceSerialNumber)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDeviceInformation -->" + deviceSerialNumber);
            if (string.IsNullOrEmpty(deviceSerialNumber))
            {
                throw new InvalidDataException("deviceSerialNumber cannot be null.");
            }
            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(deviceSerialNumber);

                    if (device != null)
                    {              
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            // Stored for the parameterless commands, as in the Set* methods.
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            string data=  this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.GetDeviceInfo.Value);

                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDeviceInformation -->" + data);
                            // The counter is stepped back before parsing, so a parse failure in
                            // the next line does not leave it raised.
                            this._deviceForwardPort--;
                            // The reply is framed with markers that are rewritten into JSON:
                            // "--start{...}--end" becomes {"body":{...}}, which deserializes into
                            // a response whose Body is returned. Every occurrence of either marker
                            // is replaced, including any inside the body.
                            var response = JsonConvert.DeserializeObject<Commander20Response<Commander20Information>>(data.Replace("--start", "{\"body\":").Replace("--end", "}"));
                            return response.Body;
                         

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"GetDeviceInformation -->" + ex.Message + ex.StackTrace);
                return null;
            }
            return null;
        }
        
        /// <summary>
        /// Same path as SetAllDeviceInformation, sending DeviceId in place of {0} of the
        /// SetDeviceId command.
        /// </summary>
        public bool SetDeviceInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetDeviceInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetDeviceId.Value.Replace("{0}", cmd20Information.DeviceId));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetDeviceInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Validates DeviceId but sends UserId in place of {0} of the SetBadgeId command.
        /// </summary>
        public bool SetBadgeInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetBadgeInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetBadgeId.Value.Replace("{0}", cmd20Information.UserId));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetBadgeInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending Current_Resolution in place of {0} of the SetResolutionInfo command.
        /// </summary>
        public bool SetResolutionInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetResolutionInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetResolutionInfo.Value.Replace("{0}", cmd20Information.Current_Resolution));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetResolutionInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending IrLED in place of {0} of the SetIrLEDInfo command.
        /// </summary>
        public bool SetIrLEDInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetIrLEDInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetIrLEDInfo.Value.Replace("{0}", cmd20Information.IrLED));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetIrLEDInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending GpsSwitch in place of {0} of the SetGPSInfo command.
        /// </summary>
        public bool SetGPSInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetGPSInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetGPSInfo.Value.Replace("{0}", cmd20Information.GpsSwitch));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetGPSInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending SwitchWifi in place of {0} of the SetWIFIInfo command.
        /// </summary>
        public bool SetWIFIInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetWIFIInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetWIFIInfo.Value.Replace("{0}", cmd20Information.SwitchWifi));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetWIFIInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending IsFlight in place of {0} of the SetFlightModeInfo command.
        /// </summary>
        public bool SetFlightModeInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetFlightModeInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetFlightModeInfo.Value.Replace("{0}", cmd20Information.IsFlight));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetFlightModeInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Same path, sending IsImage in place of {0} of the SetWaterMarkInfo command.
        /// </summary>
        public bool SetWaterMarkInformation(Commander20Information cmd20Information)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetWaterMarkInformation -->" + cmd20Information.DeviceId);
            if (string.IsNullOrEmpty(cmd20Information.DeviceId))
            {
                throw new InvalidDataException("DeviceId cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(cmd20Information.serialId);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            _currentPort = localPort;
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, this._currentPort);
                            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetWaterMarkInfo.Value.Replace("{0}", cmd20Information.IsImage));
                            this._deviceForwardPort--;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $" SetWaterMarkInformation -->" + ex.Message + ex.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Sets the device time zone over the shell before sending the time over TCP. It does not
        /// change _currentPort, and it returns false when the zone step fails.
        /// </summary>
        public bool SyncDeviceLocaleTime(string deviceSerialNumber)
        {
            
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SyncDeviceLocaleTime -->" + deviceSerialNumber);
            if (string.IsNullOrEmpty(deviceSerialNumber))
            {
                throw new InvalidDataException("deviceSerialNumber cannot be null.");
            }

            try
            {
                if (_adbServer.GetStatus().IsRunning)
                {
                    DeviceData device = GetDevice(deviceSerialNumber);

                    if (device != null)
                    {
                        if (Broadcast(device))
                        {
                            int localPort = Forward(device);
                            // A failed Forward gives -1, so this constructor throws
                            // ArgumentOutOfRangeException; the catch returns false without
                            // stepping the counter back.
                            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, localPort);
                            if (SetDeviceTimeZone(device))
                            {
                                // The command takes milliseconds, so the epoch seconds are
                                // multiplied by 1000: 1,500 seconds is sent as 1,500,000.
                                long epochSeconds = DateTimeHelper.ToUnixEpoch(DateTime.Now);
                                Commander20Command cmdSetCurrentTime = new Commander20Command(Commander20Command.SyncDeviceLocaleTime.Value, epochSeconds * 1000);
                                this._adbTcpSocket.ExecuteCommand(destinationEndPoint, cmdSetCurrentTime.Value);
                                this._deviceForwardPort--;
                                return true;                            }
                            // Also steps the counter back when the time-zone step fails, so both
                            // outcomes after a Forward leave it where it started.
                            this._deviceForwardPort--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "SyncDeviceLocaleTime-->" + ex.Message + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Sends the same SetCurrentTime command as SyncTime to the stored port, with no try, and
        /// returns true whatever the reply.
        /// </summary>
        public bool SyncDeviceLocaleTimeWithAdb()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SyncDeviceLocaleTimeWithAdb -->{_currentPort}");
            IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, _currentPort);
            this._adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetCurrentTime.Value);
            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds an adb command-line client for the executable path given in arg.
        /// </summary>
        private IAdbCommandLineClient AdbCommandLineClientFactory(string arg)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"AdbCommandLineClientFactory -->" + arg + " ");
            return new AdbCommandLineClient(arg);
        }

        /// <summary>
        /// Builds a raw adb socket to the given endpoint.
        /// </summary>
        private IAdbSocket AdbSocketFactory(EndPoint endPoint)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"AdbSocketFactory -->{endPoint}");
            return new AdbSocket(endPoint);
        }

        /// <summary>
        /// Returns null rather than an empty sequence when listing fails, for example while
        /// _adbClient is still null, so callers must check for null.
        /// </summary>
        public IEnumerable<DeviceData> GetDevices()
        {
           
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDevices");
            try
            {
                return _adbClient.GetDevices();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, ex.Message+ex.StackTrace);
                return null;
            }


        }

        /// <summary>
        /// Exact, case-sensitive serial match on the first listed device; returns null when nothing
        /// matches or when listing failed.
        /// </summary>
        private DeviceData GetDevice(string serialNumber)
        {

            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDevice");

            var devices = GetDevices();

            if (devices == null) { return null; }

            return devices.FirstOrDefault(d => d.Serial == serialNumber);

        }

        /// <summary>
        /// Runs on the garbage collector's finalizer pass and kills the adb server through
        /// StopService.
        /// </summary>
        ~AdbSdkWrapper()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"~AdbSdkWrapper");
            Dispose();
        }

        private void Dispose()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Dispose");
            StopService();
        }

        /// <summary>
        /// Any non-empty shell output counts as success; empty or null output, or an exception,
        /// gives false. Failures are logged under the StartDeviceTcpCommunicate prefix.
        /// </summary>
        private bool Broadcast(DeviceData device)
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Broadcast");
                var status = ExecuteShellCommand(device, new Commander20Command(Commander20Command.Broadcast.Value, ADB_DEFAULT_PORT));

                if (!string.IsNullOrEmpty(status))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"StartDeviceTcpCommunicate -->> " + ex.Message + ex.StackTrace + ex.InnerException);
                return false;
            }

        }

        private int Forward(DeviceData device)
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Forward -->{device}");
                // The counter is raised before the forward is created and stays raised even when
                // CreateForward fails, so the callers' decrement is what brings it back.
                this._deviceForwardPort++;

                // Forwards local port _deviceForwardPort on the host to ADB_DEFAULT_PORT on the
                // device.
                int status = _adbClient.CreateForward(device, _deviceForwardPort, ADB_DEFAULT_PORT);
                // Only a status of 0 is treated as success; any other value gives -1. Exceptions
                // are logged under the StartDeviceTcpCommunicate prefix.
                if (status == 0) { Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Forward -->{_deviceForwardPort}");  return this._deviceForwardPort; }
                return -1;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"StartDeviceTcpCommunicate -->> " + ex.Message + ex.StackTrace + ex.InnerException);
                return -1;
            }


        }
        /// <summary>
        /// Returns true whenever the send does not throw; the reply is only logged, never checked.
        /// </summary>
        private bool StartDeviceTcpCommunicate(int port)
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartDeviceTcpCommunicate -->{port}");
                IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, port);

                var data = _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.InitDevice.Value);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartDeviceTcpCommunicate -->" + data);
                return true;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"StartDeviceTcpCommunicate -->> " + ex.Message + ex.StackTrace + ex.InnerException);
                return false;
            }

        }

        /// <summary>
        /// Like StartDeviceTcpCommunicate with the SetMsdc command; its success log line also uses
        /// the StartDeviceTcpCommunicate prefix.
        /// </summary>
        private bool SetMsdcTcpCommunicate(int port)
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetMsdcTcpCommunicate -->{port}");
                IPEndPoint destinationEndPoint = new IPEndPoint(IPAddress.Loopback, port);

                var data = _adbTcpSocket.ExecuteCommand(destinationEndPoint, Commander20Command.SetMsdc.Value);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartDeviceTcpCommunicate -->" + data);
                return true;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"SetMsdcTcpCommunicate -->> " + ex.Message + ex.StackTrace + ex.InnerException);
                return false;
            }

        }
        /// <summary>
        /// Unlike the public MountDevice, this sends MountUsb through the adb command path to a
        /// given device instead of over the TCP forward.
        /// </summary>
        private void MountDevice(DeviceData device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"MountDevice -->{device}");
            ExecuteCommand(device, Commander20Command.MountUsb);
        }

        /// <summary>
        /// Sends UnmountUsb through the adb command path, as the private MountDevice does with
        /// MountUsb.
        /// </summary>
        private void UnmountDevice(DeviceData device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"UnmountDevice -->{device}");
            ExecuteCommand(device, Commander20Command.UnmountUsb);
        }

        private string ExecuteCommand(DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"ExecuteCommand -->{device} / {command}");
            return _adbCommandExecution.ExecuteCommand(_adbClient, device, command);
        }

        /// <summary>
        /// Unlike the other two helpers, the shell variant is not given _adbClient.
        /// </summary>
        private string ExecuteShellCommand(DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"ExecuteShellCommand -->{device} / {command}");
            return _adbCommandExecution.ExecuteShellCommand(device, command);
        }

        /// <summary>
        /// Runs the command through the root-command path of the execution helper, passing the
        /// shared adb client.
        /// </summary>
        private string ExecuteRemoteRootCommand(DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"ExecuteRemoteRootCommand -->{device} / {command}");
            return _adbCommandExecution.ExecuteRemoteRootCommand(_adbClient, device, command);
        }

        /// <summary>
        /// Safe to call more than once: adb is launched only when not running, the monitor is
        /// created only once, and the handlers are attached without duplicates. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        private void StartService()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartService");
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartService path " + ADB_TOOLS_PATH);

            try
            {
                // Every wrapper shares the library's single client instance.
                _adbClient = AdbClient.Instance;
                var currentStatus = _adbServer.GetStatus();
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartService server status {currentStatus}");
                if (!currentStatus.IsRunning)
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartService start adb service");
                    // BaseDirectory normally ends with a separator, so an app in C:\App launches
                    // C:\App\Tools/adb.exe.
                    _adbServer.StartServer($@"{AppDomain.CurrentDomain.BaseDirectory}{ADB_TOOLS_PATH}/adb.exe", restartServerIfNewer: false);
                }

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StartService IP {IPAddress.Loopback}, Port{5037}");

                // Port 5037 is the adb server's default port; the monitor reads device changes
                // from it.
                _deviceMonitor = _deviceMonitor ?? new DeviceMonitor(new AdbSocket(new IPEndPoint(IPAddress.Loopback, 5037)));

                // Removing the handler before adding it keeps a repeated StartService from
                // attaching it twice; removing a handler that is not attached does nothing.
                _deviceMonitor.DeviceConnected -= OnAndroidDebugBridgeDeviceConnected;
                _deviceMonitor.DeviceConnected += OnAndroidDebugBridgeDeviceConnected;

                _deviceMonitor.DeviceDisconnected -= OnAndroidDebugBridgeDeviceDisconnected;
                _deviceMonitor.DeviceDisconnected += OnAndroidDebugBridgeDeviceDisconnected;


                // Start is called on every StartService, including after a restart.
                _deviceMonitor?.Start();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"StartService --> " + ex.Message + ex.StackTrace);
            }


        }

        private void OnAndroidDebugBridgeDeviceConnected(object sender, DeviceDataEventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"OnAndroidDebugBridgeDeviceConnected");
            // Forwards the serial and the mapped state to this class's subscribers.
            DeviceConnected?.Invoke(e.Device.Serial, AdbStateMapping(e.Device.State));
        }

        private void OnAndroidDebugBridgeDeviceDisconnected(object sender, DeviceDataEventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"OnAndroidDebugBridgeDeviceDisconnected");
            // Same mapping as the connect handler, raised on DeviceDisconnected.
            DeviceDisconnected?.Invoke(e.Device.Serial, AdbStateMapping(e.Device.State));
        }

        /// <summary>
        /// Called by StopAdbService and by the finalizer; the catch keeps a KillAdb failure,
        /// including a null _adbClient, from escaping.
        /// </summary>
        private void StopService()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"StopService");
            try
            {
                _adbClient.KillAdb();
                
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, $"StopService"+ex.Message+ex.StackTrace);
            }
        }

        private AdbDeviceState AdbStateMapping(DeviceState deviceState)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"AdbStateMapping -->> {deviceState}");
            // The cast keeps the numeric value, so each AdbDeviceState member must carry the same
            // number as the DeviceState it stands for.
            return (AdbDeviceState)deviceState;
        }

        /// <summary>
        /// Here empty shell output means success, the opposite of Broadcast, where output is
        /// required.
        /// </summary>
        private bool SetAutoTimeZone(DeviceData device, bool value)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetAutoTimeZone>{device} / {value}");

            var response = ExecuteShellCommand(device, new Commander20Command(Commander20Command.SetAutoTimezone.Value, value ? "1" : "0"));
            return string.IsNullOrEmpty(response);
        }

        private bool SetDeviceTimeZone(DeviceData device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"SetDeviceTimeZone -->{device}");
           // Automatic time zone is switched on first; if that step produces output, the zone is
           // not set and the method returns false.
           if (SetAutoTimeZone(device, true))
           {
                // The "001" territory picks the default IANA zone for the Windows zone ID; a host
                // whose zone ID already is an IANA name keeps it.
                string ianatimezone = TZConvert.TryWindowsToIana(TimeZoneInfo.Local.Id, "001", out var windowsZoneIana) ? windowsZoneIana : TimeZoneInfo.Local.Id;

                var response = ExecuteShellCommand(device, new Commander20Command(Commander20Command.SetTimeZone.Value, ianatimezone));
                // As with SetAutoTimeZone, only empty output counts as success.
                return string.IsNullOrEmpty(response);
           }
            return false;
           
        }
        /// <summary>
        /// deviceId is only logged; every removable drive is scanned, so files from all mounted
        /// devices are returned together as (file name, full path) pairs.
        /// </summary>
        public List<Tuple<string, string>> GetFiles(string deviceId)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetFiles -->" + deviceId);
            try
            {
                var files = new List<Tuple<string, string>>();

                var drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable);

                foreach (var drive in drives)
                {
                    // drive.Name carries a trailing separator, so "E:\" gives "E:\police"; drives
                    // without that folder are skipped.
                    if (!Directory.Exists(drive.Name + "police")) { continue; }

                    // Only subfolders are searched, so files lying directly in the police folder
                    // are not listed.
                    string[] directories = Directory.GetDirectories(drive.Name+"police");

                    foreach (var directory in directories)
                    {
                        var directoryInfo = new DirectoryInfo(directory);

                        // The name comparison is exact and case-sensitive, so only a folder named
                        // exactly "text" is skipped.
                        if (directoryInfo.Name == "text") { continue; }
                        // Searches every nested level and drops names ending in ".log" by a
                        // case-sensitive check: E:\police\video\a.mp4 is kept and
                        // E:\police\video\run.log is dropped.
                        var directoryfiles = Directory.GetFiles(directoryInfo.FullName, "*.*", SearchOption.AllDirectories).Where(name => !name.EndsWith(".log"));
                        foreach (var directoryfile in directoryfiles)
                        {
                            var fileInfo = new FileInfo(directoryfile);

                            files.Add(new Tuple<string, string>(fileInfo.Name, fileInfo.FullName));
                        }
                    }

                }

                return files;
            }
            catch (Exception ex)
            {

                // Any exception discards the files collected so far and returns an empty list.
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, ex.Message+ex.StackTrace);

                return new List<Tuple<string, string>>();
            }


        }

        private bool GetDataRoamingStatus(DeviceData device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetDataRoamingStatus -->{device}");
            try
            {
                // True only when the output, without trailing newline characters, is exactly "1";
                // null output throws inside TrimNewLine and is caught as false.
                var value = ExecuteShellCommand(device, Commander20Command.GetDataRoamingStatus);
                if (TrimNewLine(value) == "1"){ return true; }
                return false;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, ex.Message + ex.StackTrace);
                return false;
            }
        }

        private bool GetCellularDataStatus(DeviceData device)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"GetCellularDataStatus -->{device}");
            try
            {
                // Same rule as GetDataRoamingStatus: only an output of "1" gives true.
                var value = ExecuteShellCommand(device, Commander20Command.GetCellularDataStatus);
                if (TrimNewLine(value) == "1") { return true; }
                return false;
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, ex.Message + ex.StackTrace);
                return false;
            }
        }

        private string TrimNewLine(string value)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"TrimNewLine -->" + value);
            // TrimEnd treats the newline as a set of characters, so on Windows any trailing run of
            // '\r' and '\n', such as "1\n\r\n", trims to "1"; a null value throws
            // NullReferenceException.
            return value.TrimEnd(Environment.NewLine.ToCharArray());
        }


        #endregion Private Methods
    }
}
