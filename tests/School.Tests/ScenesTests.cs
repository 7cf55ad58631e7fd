// Tests of 003's scene context hierarchy as the play session's start command uses it: the profile scene, then the hub
// loaded as its child, through the app's project context as the host installs it.
using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Storage;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class ScenesTests : HostTest
    {
        [Fact]
        public void TheProfileContextStaysAliveUnderTheHubItsStartCommandLoads()
        {
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            RegisterProfileScene(diskStorage: true);
            // The hub scene is registered with an empty setup, so it loads with no content of its
            // own.
            SceneContext.RegisterScene("ScHubProgression", _ => { });
            var command = ScriptableObject.CreateInstance<ProfileSessionStartCommand>();
            // The command is a ScriptableObject made outside Zenject, so app.Inject fills its
            // dependencies from the project container.
            app.Inject(command);
            var errors = new List<string>();
            Application.LogCallback log = (message, _, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message); };
            // Any error or exception logged while the command runs fails the test; the handler
            // comes off before the assertion.
            Application.logMessageReceived += log;

            SyncFrames.Run(command.Execute());
            Application.logMessageReceived -= log;
            Assert.Empty(errors);

            var registry = app.Resolve<SceneContextRegistry>();
            var profile = registry.GetSceneContextForScene("ProfileContext");
            // The hub's context has to be a child of the profile context, so the profile context
            // is still loaded.
            Assert.True(registry.GetSceneContextForScene("ScHubProgression").IsChildOf(profile));
            var storage = profile.Container.ResolveId<IFullDataStorage>("Profile");
            // The profile's storage, bound with the id Profile, is registered in the app's storage
            // manager under its ToString key.
            Assert.Same(storage, app.Resolve<IDataStorageManager>().Get(storage.ToString()));
        }
    }
}
