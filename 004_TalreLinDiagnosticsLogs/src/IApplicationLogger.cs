/*
 * Contract for a disposable logger whose log appenders can be added, removed and enumerated.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Diagnostics.Logs
{
    public interface IApplicationLogger : IDisposable
    {
        void Add(ILogAppender logAppender);

        void Remove(ILogAppender logAppender);

        IEnumerable<ILogAppender> LogAppenders { get; }
    }
}
