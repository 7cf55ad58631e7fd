/*
 * Adapts the core application logger for Zenject, so the container's initialize phase reaches the
 * base Initialize through the explicitly implemented IInitializable.
 */
using System.Collections.Generic;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject
{
    public class ApplicationLogger : Logs.ApplicationLogger, IApplicationLogger, IInitializable
    {
        public ApplicationLogger(IEnumerable<ILogAppender> logAppenders, Settings settings) : base(logAppenders, settings)
        {
        }

        void IInitializable.Initialize()
        {
            this.Initialize();
        }
    }
}
