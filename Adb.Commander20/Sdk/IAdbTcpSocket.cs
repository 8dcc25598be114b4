/*
 * Sends one text command to an endpoint and returns the reply as a string.
 */
using System.Net;

namespace Adb.Commander20.Sdk
{
    public interface IAdbTcpSocket
    {
        string ExecuteCommand(IPEndPoint ipEndPoint, string command);
    }
}
