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
        /// <summary>The profile scene's serialized settings (no stickers, packs or reports needed here).</summary>
        internal class SceneSettings : Installer<SceneSettings>
        {
            public override void InstallBindings()
            {
                Container.BindInstance(new StickerManager.Settings { stickers = new List<Sticker>(), stickerBundles = new List<StickerBundle>(),
                    stickerResources = new List<string>(), stickerBundleResources = new List<string>() });
                Container.BindInstance(new StickerPackManager.Settings { stickerPacks = new TextAsset("name;threshold;stickers;tags;forced") });
                Container.BindInstance(new ActivityReportManager.Settings());
            }
        }

        [Fact]
        public void TheProfileContextStaysAliveUnderTheHubItsStartCommandLoads()
        {
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            RegisterProfileScene(() => new SceneSettings(), diskStorage: true);
            SceneContext.RegisterScene("ScHubProgression", _ => { });
            var command = ScriptableObject.CreateInstance<ProfileSessionStartCommand>();
            app.Inject(command);

            SyncFrames.Run(command.Execute());

            var registry = app.Resolve<SceneContextRegistry>();
            var profile = registry.GetSceneContextForScene("ProfileContext");
            Assert.True(registry.GetSceneContextForScene("ScHubProgression").IsChildOf(profile));
            var storage = profile.Container.ResolveId<IFullDataStorage>("Profile");
            Assert.Same(storage, app.Resolve<IDataStorageManager>().Get(storage.ToString()));
        }
    }
}
