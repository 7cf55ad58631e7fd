/*
 * Tests for the sticker zone: a placed sticker surviving a save and reload, a sticker dropped into
 * an album container, and an earned sticker pack opened by slicing it. Zone builds a fresh
 * container over a JSON profile file and passes it to ZoneView, which assembles two desktop pages
 * and a sticker view prefab in code; the pack test calls ZoneView with a profile context loaded
 * through the scene loader instead. Each zone or pack scene has its fields filled while its game
 * object is inactive, is injected, then activated and stepped one frame.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using TalreLin.School.Core.Progression;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Stickers.Views.StickerPack;
using UnityEngine.StandIn;
using System.IO;
using TalreLin.School.Products;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Installers;
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Stickers.Views.Sticker;
using TalreLin.School.Storage;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Persistence;
using Xunit;
using Zenject;
using Sticker = TalreLin.School.Stickers.Sticker;

namespace School.Tests
{
    public class Stickers015Tests : EngineTest
    {
        /// <summary>
        /// Assets for these tests are loaded from this resources folder, including the profile
        /// context settings installer used by Zone.
        /// </summary>
        public Stickers015Tests() : base(RepoPath("015_TalreLinSchool/Resources")) { }

        /// <summary>The sticker zone: its view manager over two desktop pages, with the profile context's sticker managers over the profile file.</summary>
        static StickerViewManager Zone(string file, bool loadAtStart, out FileBaseDataStorage profileStorage)
        {
            // Each call makes its own container, so the first zone and the reloaded one share
            // nothing but the profile file.
            var context = new DiContainer();
            profileStorage = new FileBaseDataStorage(new ObjectFileStorer(new JsonUtilitySerializer(), file));
            // Loading is skipped when the file does not exist, so the storage then starts empty.
            if (File.Exists(file)) profileStorage.Load();
            // Bound under the id "Profile", so only injection points asking for that id receive
            // this file-backed storage.
            context.Bind<IFullDataStorage>().WithId("Profile").FromInstance(profileStorage);
            // The profile scene's settings, as the School account services give them to its context.
            var settings = Resources.Load<ScriptableObjectInstaller>("School/ProfileContextSettingsInstaller");
            // The settings asset is injected before it installs, so its own dependencies are
            // filled before it adds bindings.
            context.Inject(settings);
            settings.InstallBindings();
            StickerManagerInstaller.Install(context);
            // No scene context runs these managers' start-up here, so Initialize is called by hand
            // before the view manager is built.
            context.Resolve<StickerManager>().Initialize();
            context.Resolve<StickerInstanceManager>().Initialize();
            context.BindInstance(new ProductEnvironmentSettings());
            context.Bind<SceneContextRegistry>().AsSingle();
            context.Bind<ISceneContextLoader>().To<SceneContextLoader>().AsSingle();
            return ZoneView(context, loadAtStart);
        }

        /// <summary>The sticker zone scene's view manager over two desktop pages, its sticker view prefab as the scene holds it.</summary>
        internal static StickerViewManager ZoneView(DiContainer context, bool loadAtStart)
        {
            // Two pages exist so a sticker can be placed on page index 1 rather than the first
            // page.
            var desktops = new GameObject("Desktops").AddComponent<MultiDesktop>();
            desktops.Add(new GameObject("Page0").AddComponent<Container>(), false);
            desktops.Add(new GameObject("Page1").AddComponent<Container>(), false);
            // The prefab is built in code, and Serialized fills the named fields that a scene file
            // would otherwise supply.
            var prefab = new GameObject("StickerView");
            var element = prefab.AddComponent<Element>();
            Serialized(element, "movable", prefab.AddComponent<Movable>());
            // The scaler gets the same Movable that was just stored in the Element.
            Serialized(prefab.AddComponent<MovableScaler>(), "movable", element.Movable);
            var view = prefab.AddComponent<StickerView>();
            Serialized(view, "element", element);
            Serialized(view, "image", prefab.AddComponent<Image>());

            var go = new GameObject("StickerZone");
            // The zone is inactive while its fields are set and it is injected, so its Unity
            // start-up callbacks run only at the activation below.
            go.SetActive(false);
            var manager = go.AddComponent<StickerViewManager>();
            Serialized(manager, "multiDesktop", desktops);
            Serialized(manager, "stickerViewPrefab", view);
            Serialized(manager, "saveStickers", true);
            // The first test builds an empty zone with this false, then reloads with it true and
            // expects the saved sticker back.
            Serialized(manager, "loadStickersAtStart", loadAtStart);
            Serialized(manager, "stickerFlipExceptionTags", new List<string>());
            context.Inject(manager);
            go.SetActive(true);
            // One frame lets the newly active components run their start-up before the manager is
            // returned.
            UnityEngine.StandIn.Player.Frame();
            return manager;
        }

        [Fact]
        public void AStickerPlacedOnADesktopPageIsKeptThereWithItsPosition()
        {
            var file = Path.Combine(Application.persistentDataPath, "profile_1.json");
            var zone = Zone(file, false, out var profileStorage);
            var star = zone.StickerManager.GetSticker("Star");
            // The page is switched first, so AddToCurrentDesktop puts the view on page 1, which
            // the reload checks.
            zone.MultiDesktop.GoToDesktop(1, false);
            var view = zone.CreateStickerInstanceView(star);
            zone.AddToCurrentDesktop(view);
            view.transform.localPosition = new Vector3(3f, 2f, 0f);
            // MoveEnd ends a drag at the view's current world position, so the drop leaves the
            // local position at (3, 2, 0).
            view.Element.Movable.MoveEnd(view.Element.Movable, view.transform.position);
            // Save writes the storage to the file that the second Zone call loads.
            profileStorage.Save();

            // The second zone reads the same file with loading at start enabled, and its storage
            // handle is discarded.
            var reloaded = Zone(file, true, out _);
            var kept = Assert.Single(reloaded.StickerViews);
            Assert.Same(reloaded.MultiDesktop.GetDesktop(1), kept.Element.Parent);
            Assert.Equal(new Vector3(3f, 2f, 0f), kept.transform.localPosition);
        }

        static Element Piece(string name)
        {
            // The RectTransform and Movable are added when the object is created, so both exist
            // before the Element is added.
            var go = new GameObject(name, typeof(RectTransform), typeof(Movable));
            return go.AddComponent<Element>();
        }

        [Fact]
        public void AStickerDroppedOnAnAlbumGoesIntoItAndAnAlbumThatKeepsItsStickersKeepsIt()
        {
            var desktops = new GameObject("Desktops").AddComponent<MultiDesktop>();
            var page = new GameObject("Page").AddComponent<Container>();
            desktops.Add(page, false);
            var album = Piece("Album");
            var inside = album.gameObject.AddComponent<Container>();
            ((RectTransform)album.transform).sizeDelta = new Vector2(4f, 4f);
            page.Add(album);
            var star = Piece("Star");
            page.Add(star);
            var rolledIn = 0;
            // Counts roll-in events on the album's container to check the drop is reported exactly
            // once.
            inside.onElementRollIn += (c, e, p) => rolledIn++;

            star.Movable.Move(star.Movable, album.transform.position);
            // Move followed by MoveEnd, both at the album's centre, is a drag dropped onto the
            // album.
            star.Movable.MoveEnd(star.Movable, album.transform.position);
            Assert.Equal(1, rolledIn);
            Assert.Same(inside, star.Parent);
            // The album's container sits on the page, and that page is the only one added to the
            // desktops, at index 0.
            Assert.Equal(0, inside.GetRootContainerIndex());

            inside.SetPreventElementRemove(true);
            // Once removal is prevented, a drop at (50, 50), far outside the 4 by 4 album, still
            // leaves the star inside it.
            star.Movable.MoveEnd(star.Movable, new Vector3(50f, 50f, 0f));
            Assert.Same(inside, star.Parent);
        }
    }

    /// <summary>Sticker packs opened in the sticker zone, in the profile context as the program makes it.</summary>
    public class StickerPacks015Tests : HostTest
    {
        static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // Every game object already has a Transform, so GetComponent returns it in that case
            // instead of adding a second one.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        [Fact]
        public void AnEarnedPackOpensOnACutStraightAcrossItAndStaysClosedWhenTheCutMisses()
        {
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            RegisterProfileScene(diskStorage: false);
            // The profile is added and selected before ProfileContext is loaded, and
            // SyncFrames.Run steps frames until the load finishes.
            var profile = SyncFrames.Run(app.Resolve<SceneContextLoader>().LoadSceneAsync("ProfileContext",
                UnityEngine.SceneManagement.LoadSceneMode.Single, LoadSceneRelationship.None)).Context.Container;
            var status = profile.Resolve<StatusManager>();
            // Stars on this activity give the status a completed activity, and its completed count
            // later decides which packs are handed out.
            status.SetActivityStars("1.1.Customer_Quiz", 2);
            var zone = Stickers015Tests.ZoneView(profile, false);

            // The sticker zone scene's pack opening: the pack prefab (a one-unit square to cut), the viewer, the slice system.
            var pack = new GameObject("StickerPack");
            pack.transform.position = new Vector3(1000f, 0f, 0f);
            var sprite = Child<SpriteRenderer>("Sprite", pack.transform);
            // At Sprite.Create's default of 100 pixels per unit, the 100 by 100 texture makes a
            // one-unit sprite matching the ±0.5 collider square.
            sprite.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            sprite.gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
            var sliceable = pack.AddComponent<Sliceable>();
            Serialized(sliceable, "spriteRenderer", sprite);
            Serialized(sliceable, "polygonCollider2D", sprite.GetComponent<PolygonCollider2D>());
            Serialized(sliceable, "rigidBody2D", Child<Rigidbody2D>("Body", pack.transform));
            var packView = pack.AddComponent<StickerPackView>();
            Serialized(packView, "sliceable", sliceable);
            Serialized(packView, "animator", pack.AddComponent<Animator>());
            var scene = new GameObject("Packs");
            // As with the zone, the pack scene stays inactive until its fields are set and every
            // component under it is injected.
            scene.SetActive(false);
            var viewer = Child<StickerPackViewer>("Viewer", scene.transform);
            Serialized(viewer, "background", Child<CanvasGroup>("Background", viewer.transform).gameObject.AddComponent<Image>());
            Serialized(viewer, "backgroundParticles", Child<Transform>("Particles", viewer.transform));
            var arrivals = Child<Transform>("Arrivals", viewer.transform);
            Child<Transform>("Arrival", arrivals);
            Serialized(viewer, "stickerPackContainer", arrivals);
            Serialized(viewer, "stickerContainer", Child<Transform>("Stickers", viewer.transform));
            Serialized(viewer, "sliceTrail", Child<TrailRenderer>("Trail", viewer.transform));
            var slices = Child<SliceSystem>("Slices", scene.transform);
            var packs = Child<StickerPackViewSystem>("PackSystem", scene.transform);
            // Connects the pack system to the slice system, the zone's view manager, the viewer
            // and the pack prefab by field name.
            foreach (var (field, value) in new (string, object)[] { ("sliceSystem", slices), ("stickerViewManager", zone), ("stickerPackViewer", viewer), ("stickerPackViewPrefab", packView) })
                Serialized(packs, field, value);
            profile.InjectGameObject(scene);
            scene.SetActive(true);
            Player.Frame();

            // The zone hands out the pack earned by the completed activity, as StickerZoneLauncher does.
            var first = profile.Resolve<StickerPackManager>().GetStickerPack("First");
            // The packs handed out depend on the completed-activity count and on the stickers the
            // zone already shows.
            packs.PushPacks(profile.Resolve<StickerPackManager>().ObtainStickerPacksToRecollect(status.Status.ActivityCompleteCount, zone.Stickers));
            var finished = false;
            // The callback sets the flag checked at the end, once the launched packs have been
            // handled.
            packs.LaunchStickerPacks(() => finished = true);
            // After 80 frames the arrival is ended directly rather than waited out.
            Player.RunFrames(80);
            var arrived = arrivals.GetComponentInChildren<StickerPackView>();
            arrived.FinishArrival();
            // A swipe cuts the pack only once the routine lets it, as it starts looking for cuts.
            Player.RunFrames(3);
            Assert.True(arrived.Sliceable.InteractionEnabled);
            var errors = new List<string>();
            // Errors and exceptions logged during the cuts are collected and must be empty once
            // the handler is removed.
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message); };
            Application.logMessageReceived += onLog;
            // Adds a horizontal slice at height y from fromX to toX, then runs 600 frames so the
            // slice can be judged, animated and cleared.
            Slice Cut(float y, float fromX, float toX)
            {
                var slice = new Slice(arrived.Sliceable, new Vector3(fromX, y, 0f), new Vector3(toX, y, 0f));
                slices.Slices.Add(slice);
                Player.RunFrames(600);
                return slice;
            }

            // A cut across the pack but off its middle is judged bad: animated, ended and cleaned away; the pack stays closed.
            var missed = Cut(0.3f, -2f, 2f);
            Assert.False(missed.GoodSlice);
            Assert.True(missed.Ended);
            Assert.DoesNotContain(missed, slices.Slices);
            Assert.False(first.GetRecollected());
            Cut(0f, -2f, 2f);
            Application.logMessageReceived -= onLog;
            Assert.Empty(errors);
            Assert.True(first.GetRecollected());
            Assert.True(finished);
            // Its stickers came out onto the desktop.
            Assert.Equal(first.StickersPopulated.Count, zone.StickerViews.Count());
        }
    }
}
