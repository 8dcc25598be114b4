using System.Net;
using System.Net.Sockets;
using System.Text;
using Allania.BodyCam.Sync.Engines.Log4Net;

namespace Adb.Commander20.Sdk
{
    /// <summary>
    /// Sends one ASCII text command over a new TCP connection per call and returns the reply as
    /// text.
    /// </summary>
    public class AdbTcpSocket : IAdbTcpSocket
    {
        /// <summary>
        /// Opens, uses and disposes a socket on every call, so no connection is kept between
        /// commands.
        /// </summary>
        public string ExecuteCommand(IPEndPoint ipEndPoint, string command)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, string.Format("ExecuteCommand -->{0} / {1}",ipEndPoint,command));

            using (var clientSocket = new Socket(SocketType.Stream, ProtocolType.Tcp))
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> connect...");
                clientSocket.Connect(ipEndPoint);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, string.Format("ExecuteCommand --> sent command...Local Endpoint {0}", clientSocket.LocalEndPoint));

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, string.Format("ExecuteCommand --> sent command...Remote Endpoint{0}", clientSocket.RemoteEndPoint));

                clientSocket.Send(Encoding.ASCII.GetBytes(command));

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> sent command...");
                // The reply is read into a buffer sized to the socket's receive buffer, segment by
                // segment, until it ends with the "--end" marker or the device closes the
                // connection; anything beyond the buffer is not read.
                byte[] dataReceived = new byte[clientSocket.ReceiveBufferSize];
                // Must be set before Receive so a silent device cannot block a Receive for more
                // than one second.
                clientSocket.ReceiveTimeout = 1000;
                try
                {
                    int received = 0, count;
                    while (received < dataReceived.Length && !Encoding.ASCII.GetString(dataReceived, 0, received).TrimEnd('\n', '\r').EndsWith("--end")
                        && (count = clientSocket.Receive(dataReceived, received, dataReceived.Length - received, SocketFlags.None)) > 0)
                    {
                        received += count;
                    }
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> receive response...");
                }
                catch (SocketException se)
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "ExecuteCommand --> " + se.Message+se.StackTrace+se.Source+se.SocketErrorCode+se.TargetSite);
                }
              
                // On timeout or socket error the buffer keeps what arrived before it, and an
                // untouched buffer trims down to an empty string.
                var response = ResultFormatted(dataReceived);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> formatted response...");
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> response "+response);

                clientSocket.Close();
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ExecuteCommand --> close connection...");
                return response;
            }
        }

        private string ResultFormatted(byte[] result)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, string.Format("ResultFormatted -->{0}",result));
            // Only leading and trailing newlines and null bytes are stripped, so the unused
            // zero-filled tail of the buffer disappears.
            return Encoding.ASCII.GetString(result).Trim('\n', '\r', '\0');
        }
    }
}
