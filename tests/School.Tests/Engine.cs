using System;
using System.IO;
using UnityEngine.StandIn;

namespace School.Tests
{
    /// <summary>Boots the stand-in player on a fresh persistent-data folder for each test class.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath;

        protected EngineTest(params string[] resourceFolders)
        {
            DataPath = Path.Combine(Path.GetTempPath(), "school-tests", Guid.NewGuid().ToString("N"));
            // Tasks that earlier tests left failing are finalized now: their unobserved errors go with the earlier test's frames.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Player.Boot(DataPath, resourceFolders);
            Player.Reset();
            // A project context set up by an earlier test (the host's, an area's installers) is not this test's.
            Zenject.ProjectContext.Setup = null;
            Zenject.StaticContext.Clear();
            // UniRx keeps its dispatcher and "quitting" flag in statics, which outlive Player.Reset: each test starts afresh.
            foreach (var name in new[] { "isQuitting", "initialized" })
                typeof(UniRx.MainThreadDispatcher).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // UniTask's player-loop runners (statics too) still hold an earlier test's waits (Delay, WaitUntil...): they would
            // end, and go on, under this test's app.
            foreach (var runner in (Array)typeof(Cysharp.Threading.Tasks.PlayerLoopHelper).GetField("runners", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) ?? Array.Empty<object>())
                runner?.GetType().GetMethod("Clear").Invoke(runner, null);
        }

        /// <summary>A folder of the repository (for the data that ships with the parts).</summary>
        protected static string RepoPath(string relative)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "School.csproj"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, relative);
        }

        /// <summary>Sets a serialized field as the scene or asset would (the scenes are not here).</summary>
        protected static T Serialized<T>(T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (info == null) continue;
                info.SetValue(target, value);
                return target;
            }
            throw new ArgumentException(field);
        }

        public virtual void Dispose() => Player.Reset();
    }

    /// <summary>Runs under the app's project context as the host installs it, with the parts' shipped resources.</summary>
    public abstract class HostTest : EngineTest
    {
        protected readonly Zenject.DiContainer app;

        protected HostTest(params string[] moreResourceFolders) : base(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new[] { RepoPath("001_TalreLinAccountServices/Resources"),
            RepoPath("027_TalreLinAnalytics/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources") }, moreResourceFolders)))
        {
            Zenject.ProjectContext.Setup = School.Host.ProjectInstallers.Install;
            app = Zenject.ProjectContext.Instance.Container;
            Player.Frame();
        }

        /// <summary>The profile scene as it holds its context: ProfileContextMonoInstaller, with the installers that the account services give the scene.</summary>
        protected internal static void RegisterProfileScene(bool diskStorage, Action<Zenject.SceneContext> sceneObjects = null)
        {
            var installers = System.Linq.Enumerable.ToList(System.Linq.Enumerable.SelectMany(System.Linq.Enumerable.Where(
                Zenject.ProjectContext.Instance.Container.Resolve<System.Collections.Generic.IEnumerable<TalreLin.AccountServices.Installers.AccountServicesScriptableInstaller.SceneInstaller>>(),
                scene => scene.sceneField.SceneName == "ProfileContext"), scene => scene.installers));
            Zenject.SceneContext.RegisterScene("ProfileContext", context =>
            {
                var installer = new UnityEngine.GameObject("Installer").AddComponent<TalreLin.School.Profiles.ProfileContextMonoInstaller>();
                installer.transform.SetParent(context.transform);
                if (diskStorage) Serialized(installer, "storageMode", TalreLin.School.Profiles.ProfileContextInstaller.StorageMode.Disk);
                context.ScriptableObjectInstallers = installers;
                context.Installers = new Zenject.MonoInstaller[] { installer };
                sceneObjects?.Invoke(context);
            });
        }

        public override void Dispose()
        {
            Zenject.StaticContext.Clear();
            Zenject.SceneContext.UnregisterScene("ProfileContext");
            Zenject.SceneContext.UnregisterScene("ScHubProgression");
            base.Dispose();
        }
    }
}
