/*
 * Lets Zenject's initialize phase call the core file logger's Initialize through an explicit
 * IInitializable implementation.
 */
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject
{
    public class FileLogger : Logs.FileLogger, IInitializable
    {
        public FileLogger(Settings settings) : base(settings)
        {
        }
        
        void IInitializable.Initialize()
        {
            this.Initialize();
        }
    }
}
