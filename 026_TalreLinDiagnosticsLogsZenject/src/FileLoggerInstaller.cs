/*
 * Installs a FileLogger singleton together with a deferred application logger and initializes that
 * logger at once; nothing is bound when a Logs.FileLogger is already injectable.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject
{
    public class FileLoggerInstaller : Installer<FileLogger.Settings, FileLoggerInstaller>
    {
        [InjectOptional] private Logs.FileLogger fileLogger;

        private readonly FileLogger.Settings settings;

        public FileLoggerInstaller(FileLogger.Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            if (this.fileLogger != null)
            {
                Debug.Log("Using outer applicationLogger " + fileLogger.GetType().FullName);
                return;
            }
            
            // WithArguments hands the settings to the constructor directly instead of binding them
            // in the container.
            Container.BindInterfacesAndSelfTo<FileLogger>().AsSingle()
                .WithArguments(settings);
                
            // ApplicationLoggerInstaller still skips its own bindings if an outer
            // Logs.ApplicationLogger is injectable.
            ApplicationLoggerInstaller.Install(Container, new ApplicationLogger.Settings()
            {
                defer = true
            });
            // Starts the deferred logger as soon as it is installed, also in a container that
            // was already initialized.
            ApplicationLoggerInitializer.Install(Container);
        }
    }
}
