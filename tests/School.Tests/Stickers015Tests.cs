using System.Collections.Generic;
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
        /// <summary>The sticker zone: its view manager over two desktop pages, with the profile context's sticker managers over the profile file.</summary>
        static StickerViewManager Zone(Sticker star, string file, bool loadAtStart, out FileBaseDataStorage profileStorage)
        {
            var context = new DiContainer();
            profileStorage = new FileBaseDataStorage(new ObjectFileStorer(new JsonUtilitySerializer(), file));
            if (File.Exists(file)) profileStorage.Load();
            context.Bind<IFullDataStorage>().WithId("Profile").FromInstance(profileStorage);
            context.BindInstance(new StickerManager.Settings { stickers = new List<Sticker> { star }, stickerBundles = new List<StickerBundle>(),
                stickerResources = new List<string>(), stickerBundleResources = new List<string>() });
            StickerManagerInstaller.Install(context);
            context.Resolve<StickerManager>().Initialize();
            context.Resolve<StickerInstanceManager>().Initialize();
            context.BindInstance(new ProductEnvironmentSettings());
            context.Bind<SceneContextRegistry>().AsSingle();
            context.Bind<ISceneContextLoader>().To<SceneContextLoader>().AsSingle();

            var desktops = new GameObject("Desktops").AddComponent<MultiDesktop>();
            desktops.Add(new GameObject("Page0").AddComponent<Container>(), false);
            desktops.Add(new GameObject("Page1").AddComponent<Container>(), false);
            var prefab = new GameObject("StickerView");
            var element = prefab.AddComponent<Element>();
            Serialized(element, "movable", prefab.AddComponent<Movable>());
            var view = prefab.AddComponent<StickerView>();
            Serialized(view, "element", element);
            Serialized(view, "image", prefab.AddComponent<Image>());

            var go = new GameObject("StickerZone");
            go.SetActive(false);
            var manager = go.AddComponent<StickerViewManager>();
            Serialized(manager, "multiDesktop", desktops);
            Serialized(manager, "stickerViewPrefab", view);
            Serialized(manager, "saveStickers", true);
            Serialized(manager, "loadStickersAtStart", loadAtStart);
            Serialized(manager, "stickerFlipExceptionTags", new List<string>());
            context.Inject(manager);
            go.SetActive(true);
            UnityEngine.StandIn.Player.Frame();
            return manager;
        }

        [Fact]
        public void AStickerPlacedOnADesktopPageIsKeptThereWithItsPosition()
        {
            var star = ScriptableObject.CreateInstance<Sticker>();
            star.name = "Star";
            star.Tags = new List<string>();
            Serialized(star, "spriteResource", "Stickers/Star");
            var file = Path.Combine(Application.persistentDataPath, "profile_1.json");

            var zone = Zone(star, file, false, out var profileStorage);
            zone.MultiDesktop.GoToDesktop(1, false);
            var view = zone.CreateStickerInstanceView(star);
            zone.AddToCurrentDesktop(view);
            view.transform.localPosition = new Vector3(3f, 2f, 0f);
            view.Element.Movable.MoveEnd(view.Element.Movable, view.transform.position);
            profileStorage.Save();

            var reloaded = Zone(star, file, true, out _);
            var kept = Assert.Single(reloaded.StickerViews);
            Assert.Same(reloaded.MultiDesktop.GetDesktop(1), kept.Element.Parent);
            Assert.Equal(new Vector3(3f, 2f, 0f), kept.transform.localPosition);
        }

        static Element Piece(string name)
        {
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
            inside.onElementRollIn += (c, e, p) => rolledIn++;

            star.Movable.Move(star.Movable, album.transform.position);
            star.Movable.MoveEnd(star.Movable, album.transform.position);
            Assert.Equal(1, rolledIn);
            Assert.Same(inside, star.Parent);
            Assert.Equal(0, inside.GetRootContainerIndex());

            inside.SetPreventElementRemove(true);
            star.Movable.MoveEnd(star.Movable, new Vector3(50f, 50f, 0f));
            Assert.Same(inside, star.Parent);
        }
    }
}
