using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TalreLin.AccountServices.MainMenu;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Persistence;
using Xunit;

namespace School.Tests
{
    public class ProfilesTests : EngineTest
    {

        [Fact]
        public void ProfileManagerAddsSelectsRemovesWithinItsCapacity()
        {
            var manager = new ProfileManager();
            var ann = new Profile("1", "Ann");
            manager.AddAndSelect(ann);
            manager.Add(new Profile("2", "Bob"));
            Assert.Same(ann, manager.Current);
            Assert.Throws<ProfileException>(() => manager.Add(new Profile("2", "again")));

            manager.Current = manager.Get("2");
            manager.Remove(ann);
            Assert.Equal("Bob", manager.Single().Nickname);
            Assert.Equal("Bob", manager.Current.Nickname);

            manager.Capacity = 1;
            Assert.Throws<ProfileException>(() => manager.Add(new Profile("3", "Cid")));
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.Capacity = 0);
        }

        [Fact]
        public void ProfileManagerStateIsStoredAndLoadedBack()
        {
            var file = Path.Combine(Application.persistentDataPath, "profiles.json");
            var manager = new ProfileManager();
            var storage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), file));
            new ProfileManagerStorer(manager, manager, storage).Initialize();
            manager.Add(new Profile("1", "Ann"));
            manager.AddAndSelect(new Profile("2", "Bob"));
            storage.Save();

            var loaded = new ProfileManager();
            var loadedStorage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), file));
            loadedStorage.Load();
            new ProfileManagerStorer(loaded, loaded, loadedStorage).Initialize();
            Assert.Equal(new[] { "Ann", "Bob" }, loaded.Select(p => p.Nickname));
            Assert.Equal("2", loaded.Current.Id);
        }

        [Fact]
        public void ProfileSessionsStartReloadAndQuit()
        {
            var manager = new ProfileManager();
            var sessions = new ProfileSessionManagerStub(manager);
            var ann = new Profile("1", "Ann");
            var bob = new Profile("2", "Bob");
            manager.Add(ann);
            manager.Add(bob);
            Assert.Equal(2, sessions.Sessions.Count());

            var play = SyncFrames.Run(sessions.Start(ann));
            Assert.True(sessions.IsPlaying(ann));
            Assert.NotSame(play, SyncFrames.Run(sessions.Reload(ann)));

            // Starting one profile tears down the others' sessions.
            SyncFrames.Run(sessions.Start(bob));
            Assert.False(sessions.IsPlaying(ann));
            Assert.Same(bob, sessions.GetCurrent().Profile);
            Assert.False(SyncFrames.Run(sessions.Quit(bob)).IsPlaying);
            Assert.Null(sessions.GetCurrent());

            manager.Remove(ann);
            Assert.False(sessions.TryGet(ann, out _));
        }

        [Fact]
        public void StateManagerStubNotifiesItsObservers()
        {
            var manager = new ProfileManager();
            var profile = new Profile("1", "Ann");
            manager.Add(profile);
            var stateManager = new ProfileStateManagerStub.Factory(new ProfileSessionManagerStub(manager)).Create(profile);
            var seen = new List<ICommit>();
            stateManager.Subscribe(UniRx.Observer.Create<ICommit>(seen.Add));

            var commit = new Commit(new byte[] { 1 }, new Dictionary<string, string>());
            stateManager.UpdateState(commit);
            Assert.Same(commit, seen.Single());
        }
    }

    /// <summary>The profile screens on the host's offline School account services, their objects made as the scene holds them.</summary>
    public class ProfileScreensTests : HostTest
    {
        [Fact]
        public void TheMainMenuListsThePupilsAndStartsTheOneChosen()
        {
            var profiles = app.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>();
            profiles.Add(new Profile("1", "Ann"));
            profiles.Add(new Profile("2", "Ben"));
            Zenject.SceneContext.RegisterScene("ProfileContext", _ => { });
            Zenject.SceneContext.RegisterScene("ScHubProgression", _ => { });
            ProfileSelectorView selector = null;
            Button launch = null, next = null;
            Zenject.SceneContext.RegisterScene("MainMenu", context =>
            {
                var at = context.transform;
                Claim001Tests.Make<Camera>(at).tag = "MainCamera";
                (launch, next) = (Claim001Tests.Make<Button>(at), Claim001Tests.Make<Button>(at));
                selector = Claim001Tests.Make<ProfileSelectorView>(at, ("launch", launch), ("previous", Claim001Tests.Make<Button>(at)), ("next", next), ("profiles", new List<ProfileViewData>()),
                    ("avatar", Claim001Tests.Make<ProfileAvatarView>(at, ("image", Claim001Tests.Make<Image>(at)), ("launch", Claim001Tests.Make<Button>(at)), ("profile", new ProfileViewData()))),
                    ("name", Claim001Tests.Make<ProfileNameView>(at, ("text", Claim001Tests.Make<Text>(at)))));
                Claim001Tests.Make<MainMenuController>(at, ("titleContainer", new GameObject("Title")), ("tutorArrow", new GameObject("Arrow")), ("profileSelector", selector),
                    ("pedestal", Claim001Tests.Make<Image>(at)), ("customDecorContainer", at));
            });

            SyncFrames.Run(app.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>().Start());
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => selector.Visible));
            Assert.Equal(new[] { "Ann", "Ben" }, selector.Profiles.Select(p => p.name));
            next.onClick.Invoke();
            launch.onClick.Invoke();
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => app.Resolve<IProfileSessionManager>().GetCurrent()?.Profile.Id == "2"));
        }
    }
}
