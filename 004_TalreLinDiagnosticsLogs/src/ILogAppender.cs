/*
 * Receives each forwarded Unity log message with its stack trace and type.
 */
using UnityEngine;

namespace TalreLin.Diagnostics.Logs
{
    public interface ILogAppender
    {
        public void Log(string message, string stackTrace, LogType logType);
    }
}
