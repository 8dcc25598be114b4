/*
 * Declares ways to run a command on a DeviceData device, each taking raw text or a
 * Commander20Command and returning the output as a string; only the shell overloads take no
 * IAdbClient.
 */
using Adb.Commander20.Commands;
using SharpAdbClient;

namespace Adb.Commander20.Sdk
{
    public interface ICommandExecution
    {
        string ExecuteCommand(IAdbClient adbClient, DeviceData device, string command);

        string ExecuteCommand(IAdbClient adbClient, DeviceData device, Commander20Command command);

        string ExecuteRemoteRootCommand(IAdbClient adbClient, DeviceData device, Commander20Command command);

        string ExecuteShellCommand(DeviceData device, string command);

        string ExecuteShellCommand(DeviceData device, Commander20Command command);
    }
}
