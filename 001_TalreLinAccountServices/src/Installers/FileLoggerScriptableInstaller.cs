/*
 * Installs the file logger into the container, filling in a default log file path when none is
 * configured.
 */
using System.IO;
using TalreLin.Diagnostics.Logs;
using TalreLin.Diagnostics.Logs.Zenject;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create LoggerScriptableInstaller",
        fileName = "LoggerScriptableInstaller"
    )]
    public class FileLoggerScriptableInstaller : StandaloneScriptableInstaller<TalreLin.Diagnostics.Logs.Zenject.FileLogger>
    {
        [SerializeField][InjectOptional] TalreLin.Diagnostics.Logs.FileLogger.Settings settings;

        public override void InstallBindings()
        {
            // A null or empty path becomes the absolute path of data/debugger.log under
            // persistentDataPath. The value is written back into the settings object itself.
            if (string.IsNullOrEmpty(settings.filePath))
            {
                settings.filePath = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "data", "debugger.log"));
            }
            FileLoggerInstaller
                .Install(Container, settings);
        }
    }
}
