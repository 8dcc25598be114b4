/*
 * Runs commands on an Android device through SharpAdbClient and returns the text output as a
 * string. ExecuteCommand sends the command through the given IAdbClient, while ExecuteShellCommand
 * sends it through the device object alone. The overloads that take a Commander20Command log the
 * call, then pass command.Value to the string versions. The string versions catch any exception,
 * log it and return null; ExecuteRemoteRootCommand has no catch, so its exceptions reach the
 * caller.
 */
using Adb.Commander20.Commands;
using SharpAdbClient;
using SharpAdbClient.DeviceCommands;
using System;
using Allania.BodyCam.Sync.Engines.Log4Net;

namespace Adb.Commander20.Sdk
{
    public class AdbCommandExecution : ICommandExecution
    {
        public string ExecuteCommand(IAdbClient adbClient, DeviceData device, string command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, String.Format("ExecuteCommand -->{0} / {1} / {2}", adbClient, device, command));

            try
            {
                // Each call gets a new receiver, so output from one command never mixes with
                // another; ToString returns the collected text.
                ConsoleOutputReceiver receiver = new ConsoleOutputReceiver();
                adbClient.ExecuteRemoteCommand(command, device, receiver);
                return receiver.ToString();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, " ExecuteCommand --> " + ex.Message + ex.StackTrace);
                // Callers must check for null, because that is the only sign that the command
                // failed.
                return null;
            }
        }

        public string ExecuteCommand(IAdbClient adbClient, DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, String.Format("ExecuteCommand -->{0} / {1} / {2}", adbClient, device, command));
            // Forwarding to the string overload reuses its error handling, so each call is logged
            // twice, once here and once there.
            return this.ExecuteCommand(adbClient, device, command.Value);
        }

        public string ExecuteShellCommand(DeviceData device, string command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, String.Format("ExecuteShellCommand -->{0} / {1}", device, command));
            try
            {
                ConsoleOutputReceiver receiver = new ConsoleOutputReceiver();
                device.ExecuteShellCommand(command, receiver);
                return receiver.ToString();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "ExecuteShellCommand -->" + ex.Message + ex.StackTrace);
                return null;
            }

        }

        public string ExecuteShellCommand(DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, String.Format("ExecuteShellCommand -->{0} / {1}", device, command));
            // Like the overload above, this logs before forwarding, so the command appears twice
            // in the log.
            return this.ExecuteShellCommand(device, command.Value);
        }

        public string ExecuteRemoteRootCommand(IAdbClient adbClient, DeviceData device, Commander20Command command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, String.Format("ExecuteCommand -->{0} / {1} / {2}", adbClient, device, command));
            // There is no try/catch here, so any failure comes back as an exception rather than
            // null.
            ConsoleOutputReceiver receiver = new ConsoleOutputReceiver();
            adbClient.ExecuteRemoteCommand(command.Value, device, receiver);
            return receiver.ToString();
        }
    }
}
