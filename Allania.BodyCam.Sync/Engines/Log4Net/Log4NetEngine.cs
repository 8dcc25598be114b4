/*
 * Sends messages to one log4net logger named for Log4NetEngine, whichever class calls, choosing
 * Info, Warn or Error from LogType.
 */
using log4net;
using System.Reflection;

namespace Allania.BodyCam.Sync.Engines.Log4Net
{
    public class Log4NetEngine
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Property
        public enum LogType
        {
            Info = 0,
            Warning,
            Error
        }
        #endregion

        #region Method
        public static void WriteLog4Net(LogType logType, string message)
        {

            // A value outside the three named ones, such as (LogType)5, matches no branch and is
            // dropped.
            if (logType == LogType.Info)
            {
                log.Info(message);
            }
            else if (logType == LogType.Warning)
            {
                log.Warn(message);
            }
            else if (logType == LogType.Error)
            {
                log.Error(message);
            }
        }

        #endregion

    }
}
