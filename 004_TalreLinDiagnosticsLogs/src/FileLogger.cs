/*
 * Appends Unity log messages to a text file, one UTC-timestamped entry per message, and creates
 * the file's directory on first use. Before each write, a file already larger than the limit is
 * moved to a sibling "-prev" file, replacing any earlier one, and a new empty file is started. At
 * most one current file and one previous file are kept. Any exception raised while logging is
 * caught and dropped.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace TalreLin.Diagnostics.Logs
{
    public class FileLogger : ILogAppender
    {
        [Serializable]
        public class Settings
        {
            public string filePath;
            /// <summary>
            /// Limit in bytes. Rotation happens only once the file is already larger than this, so
            /// the file can exceed it by up to one message.
            /// </summary>
            public int maxSize = 1024 * 1024; //1mb
        }

        private string FilePath => settings.filePath;
        private int MaxSize => settings.maxSize;

        private readonly Settings settings;
        private readonly string filePreviousPath;
        private bool initialized;

        public FileLogger(Settings settings)
        {
            this.settings = settings;

            if (FilePath == Path.GetFileNameWithoutExtension(FilePath))
            {
                throw new ArgumentException("file path must contain an extension");
            }
            // For example, "logs/app.txt" gives "logs/app-prev.txt" in the same directory.
            this.filePreviousPath = Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath) + "-prev" + Path.GetExtension(FilePath));
        }

        public void Initialize()
        {
            if (initialized)
            {
                return;
            }
            // Set before the Debug.Log below. If this appender receives Unity's own messages, that
            // log re-enters Log, and the nested Initialize must return at once.
            initialized = true;
            var directory = Path.GetFullPath(Path.GetDirectoryName(FilePath));
            Directory.CreateDirectory(directory);
            Debug.Log($"Initialize filelogger in : {directory}");
        }

        public void Log(string message, string stacktrace, LogType type)
        {
            try
            {
                Initialize();
                // Stack traces are appended only for errors, asserts and exceptions, and only when
                // non-empty.
                string stackTraceMessage = stacktrace.Length > 0 && type != LogType.Log && type != LogType.Warning ? $"\nStackTrace: {stacktrace}" : string.Empty;
                // Local time is converted to UTC. FFF writes up to three fractional-second digits
                // and drops trailing zeros.
                string logMessage = $"[{ToStringUTC(DateTime.Now)}] {type}: {message}{stackTraceMessage}\n";
                if (File.Exists(FilePath) && new FileInfo(FilePath).Length > MaxSize)
                {
                    if (File.Exists(filePreviousPath))
                    {
                        File.Delete(filePreviousPath);
                    }
                    File.Move(FilePath, filePreviousPath);
                    File.Create(FilePath).Dispose();
                }

                using (var sw = new StreamWriter(FilePath, true))
                {
                    sw.WriteLine(logMessage);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string ToStringUTC(DateTime dt)
        {
            // InvariantCulture keeps the digits and separators fixed whatever the system locale.
            return dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFFZ", CultureInfo.InvariantCulture);
        }
    }
}
