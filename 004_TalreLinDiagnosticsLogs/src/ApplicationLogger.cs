/*
 * Subscribes to Unity's Application.logMessageReceived when constructed and passes every received
 * message to each appender, in list order. When Settings.defer is true, messages are buffered
 * until Initialize starts ProcessDeferredLogs. That method turns deferral off, optionally waits
 * one frame, replays the buffer through the same handler, then clears it. Dispose unsubscribes
 * from Unity.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Diagnostics.Logs
{
    public class ApplicationLogger : IApplicationLogger
    {
        public class Settings
        {
            public bool defer = false;
            public bool deferExtraFrame = true; //default to true as logs come in between previous frame initialize and current frame initialize
        }

        private readonly Settings settings;
        private readonly List<ILogAppender> logAppenders;
        private readonly List<(string message, string stacktrace, LogType type)> deferBuffer;
        /// <summary>
        /// Copied from settings so it can be switched off here without changing the Settings
        /// object.
        /// </summary>
        private bool defer;
        private IApplicationLogger _applicationLoggerImplementation;

        public IEnumerable<ILogAppender> LogAppenders => logAppenders;

        public ApplicationLogger(IEnumerable<ILogAppender> logAppenders, Settings settings)
        {
            this.settings = settings;
            // Copies the incoming sequence so Add and Remove change only this logger's own list.
            this.logAppenders = new List<ILogAppender>(logAppenders);
            deferBuffer = new List<(string message, string stacktrace, LogType type)>();
            Application.logMessageReceived += OnLogMessageReceived;
            defer = settings.defer;
        }

        public void Add(ILogAppender logAppender)
        {
            logAppenders.Add(logAppender);
        }

        public void Remove(ILogAppender logAppender)
        {
            logAppenders.Remove(logAppender);
        }

        public void Initialize()
        {
            ProcessDeferredLogs().Forget();
        }


        public async UniTask ProcessDeferredLogs()
        {
            // A second call returns at once, so the buffer is replayed only once.
            if (!defer)
            {
                return;
            }
            // Turned off before the yield, so messages arriving during the awaited frame go
            // straight to the appenders and may reach them before older buffered ones.
            defer = false;
            if (settings.deferExtraFrame)
            {
                await UniTask.Yield();
            }

            // Because defer is already false, the handler forwards each entry instead of buffering
            // it again.
            foreach (var (message, stacktrace, type) in deferBuffer)
            {
                OnLogMessageReceived(message, stacktrace, type);
            }
            deferBuffer.Clear();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
        }

        private void OnLogMessageReceived(string condition, string stacktrace, LogType type)
        {
            if (defer)
            {
                deferBuffer.Add((condition, stacktrace, type));
                return;
            }
            foreach (var logAppender in logAppenders)
            {
                logAppender.Log(condition, stacktrace, type);
            }
        }
    }
}
