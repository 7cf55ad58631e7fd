// The start: Unity is the host of these scripts and is not here, so this program does Unity's part and no more:
// it sets persistentDataPath, creates the project context as Unity's ProjectContext prefab would, loads the first
// scene by name and runs frames until Application.Quit or --frames N.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Zenject;

namespace School.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = Options.Parse(args);
            var app = App.Start(options.DataPath, options.FirstScene);
            int frames = Player.RunFrames(options.Frames);
            Debug.Log($"Host: ran {frames} frames");
            app.Stop();
            return Player.ExitCode;
        }
    }

    public sealed class Options
    {
        public int Frames = int.MaxValue;
        public string DataPath = Path.GetFullPath("PersistentData");
        public string FirstScene = App.FirstScene;

        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--frames": options.Frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--data": options.DataPath = Path.GetFullPath(args[i + 1]); break;
                    case "--scene": options.FirstScene = args[i + 1]; break;
                    default: throw new ArgumentException($"unknown option {args[i]} (use --frames N, --data DIR, --scene NAME)");
                }
            }
            return options;
        }
    }

    /// <summary>The running program: the stand-in player, the project context and the first scene.</summary>
    public sealed class App
    {
        /// <summary>The scene the app opens with: the login flow, which leads to the main menu.</summary>
        public const string FirstScene = "ScLoginAccess";

        public static App Start(string dataPath, string firstScene = FirstScene)
        {
            Player.Paced = false;
            Player.Boot(dataPath, ResourceFolders());
            Debug.Log($"Host: persistentDataPath {Application.persistentDataPath}");
            // Unity creates the project context (the ProjectContext prefab and its installers) before the first scene.
            ProjectContext.Setup = ProjectInstallers.Install;
            var context = ProjectContext.Instance;
            // The scenes the account services list get their installers in their scene context when they load.
            foreach (var scene in context.Container.Resolve<System.Collections.Generic.IEnumerable<TalreLin.AccountServices.Installers.AccountServicesScriptableInstaller.SceneInstaller>>())
                SceneContext.RegisterScene(scene.sceneField.SceneName, c => c.ScriptableObjectInstallers = scene.installers);
            Debug.Log($"Host: project context ready ({System.Linq.Enumerable.Count(context.Installers) + System.Linq.Enumerable.Count(context.ScriptableObjectInstallers)} installers)");
            SceneManager.LoadScene(firstScene);
            return new App { Context = context };
        }

        public ProjectContext Context { get; private set; }

        /// <summary>The Resources folders that ship with the parts (NNN_Part/Resources).</summary>
        public static string[] ResourceFolders()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "School.csproj"))) dir = dir.Parent;
            if (dir == null) return Array.Empty<string>();
            var folders = new System.Collections.Generic.List<string>();
            foreach (var part in dir.GetDirectories("0*"))
            {
                var resources = Path.Combine(part.FullName, "Resources");
                if (Directory.Exists(resources)) folders.Add(resources);
            }
            return folders.ToArray();
        }

        public void Stop() => Player.Quit();
    }
}
