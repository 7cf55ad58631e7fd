/*
 * Tests engine-level pieces one at a time, each on the fresh data folder and reset Player that
 * EngineTest gives every test: the log file and its rotation, commands, view visibility with and
 * without animators, the drawing slate, URL opening, and the file, in-memory, prefix-based and
 * BSON storage layers. Each test builds its objects directly and calls Player.Frame or RunFrames
 * where behaviour plays out over frames. It then checks the outcome through files on disk,
 * component state, or a second storage instance reading what the first one wrote.
 */
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Ralvania.Browser;
using TalreLin.Commands;
using TalreLin.Diagnostics.Logs;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VALROVIA.Persistence;
using Xunit;

namespace School.Tests
{
    public class FoundationTests : EngineTest
    {
        [Fact]
        public void UnityLogsReachTheRotatingLogFile()
        {
            var path = Path.Combine(DataPath, "logs", "debugger.log");
            // The 200 size limit is low enough that the error with its stack trace, plus the five
            // lines logged below, outgrow it. The final assertions expect the first error to have
            // moved into debugger-prev.log and to be gone from debugger.log.
            var logger = new ApplicationLogger(new[] { new FileLogger(new FileLogger.Settings { filePath = path, maxSize = 200 }) },
                new ApplicationLogger.Settings());
            // No explicit hookup is made: constructing the logger is enough for Debug output to
            // reach the file, and an error is written with its stack trace after a "StackTrace:"
            // line.
            Debug.LogError("first error");
            Assert.Contains("Error: first error\nStackTrace:", File.ReadAllText(path));
            for (int i = 0; i < 5; i++) Debug.Log("line " + i);
            // After Dispose the logger writes nothing more, so the next message must not reach
            // either file.
            logger.Dispose();
            Debug.Log("after dispose");
            Assert.Contains("first error", File.ReadAllText(Path.Combine(DataPath, "logs", "debugger-prev.log")));
            Assert.DoesNotContain("first error", File.ReadAllText(path));
            Assert.DoesNotContain("after dispose", File.ReadAllText(path));
        }

        [Fact]
        public void CommandsLogAndLoadScenes()
        {
            string logged = null;
            // The callback keeps only the last message. It is detached before the assertion so
            // later logs cannot overwrite it, and no frame runs in between, so the command must
            // log synchronously.
            Application.LogCallback onLog = (message, _, _) => logged = message;
            Application.logMessageReceived += onLog;
            new DebugLogCommand("hello", LogType.Warning).Execute().Forget();
            Application.logMessageReceived -= onLog;
            Assert.Equal("hello", logged);

            var task = new LoadSceneCommand("ScNext", new LoadSceneParameters(LoadSceneMode.Single)).Execute();
            // Scene loading completes over frames. Three frames are enough here for the task to
            // reach Succeeded and for ScNext to become the active scene.
            Player.RunFrames(3);
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
            Assert.Equal("ScNext", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ViewShowsAndHidesThroughItsHandlers()
        {
            var go = new GameObject("spinner");
            var group = go.AddComponent<CanvasGroup>();
            go.AddComponent<CanvasGroupViewAnimator>();
            var view = go.AddComponent<SpinnerView>();
            // Set before the first frame so the view starts hidden and the canvas group begins at
            // alpha 0.
            view.InvisibleOnStart = true;
            Player.Frame();
            Assert.Equal(0f, group.alpha);

            // Visibility is held per source. A hide request from a different object leaves the
            // view shown, and only the object that showed it can hide it again.
            var source = new object();
            view.SetVisible(true, source);
            // Sixty frames let the fade finish before alpha is checked.
            Player.RunFrames(60);
            Assert.Equal(1f, group.alpha);
            view.SetVisible(false, new object());
            Assert.True(view.Visible);
            view.SetVisible(false, source);
            Player.RunFrames(60);
            Assert.False(view.Visible);
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void AViewWithoutHandlersHiddenOnStartHidesItsRootUntilShown()
        {
            var go = new GameObject("popup");
            var panel = new GameObject("Panel");
            panel.transform.SetParent(go.transform);
            var view = go.AddComponent<valrovia.ViewSystem.View>();
            // The serialized root a scene would set. With no animator on the object, the view
            // toggles this child's active flag instead of fading.
            Serialized(view, "root", panel.transform);
            view.InvisibleOnStart = true;
            Player.Frame();
            Assert.False(panel.activeSelf);

            view.SetVisible(true);
            Player.Frame();
            Assert.True(panel.activeSelf);
        }

        [Fact]
        public void SlateRecordsStrokesAndClears()
        {
            var go = new GameObject("slate", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
            go.AddComponent<UnityEngine.UI.Image>();
            var slate = go.AddComponent<TalreLin.Slate.Slate>();
            // The prefab object sits outside the slate, and brushRoot is the slate itself. Any
            // LineRenderer found under the slate afterwards was therefore made by the slate for a
            // stroke.
            Serialized(slate, "linePrefab", new GameObject("line").AddComponent<LineRenderer>());
            Serialized(slate, "brushRoot", go.transform);
            slate.TargetCamera = new GameObject("camera").AddComponent<Camera>();
            Player.Frame();
            int began = 0, drawn = 0, reset = 0;
            slate.onDrawBegin += _ => began++;
            slate.onDraw += _ => drawn++;
            slate.onReset += () => reset++;
            var data = new PointerEventData(null) { position = new Vector2(1, 1) };
            // One down, drag and up sequence makes one stroke, so onDrawBegin and onDraw each fire
            // once.
            slate.OnPointerDown(data);
            data.position = new Vector2(5, 5);
            slate.OnDrag(data);
            slate.OnPointerUp(data);
            Assert.Equal(1, began);
            Assert.Equal(1, drawn);
            Assert.NotEmpty(go.GetComponentsInChildren<LineRenderer>());
            // Reset raises onReset. The stroke objects are checked only after a frame has run.
            slate.Reset();
            Player.Frame();
            Assert.Equal(1, reset);
            Assert.Empty(go.GetComponentsInChildren<LineRenderer>());
        }

        [Fact]
        public void BrowserOpensUrlThroughTheDefaultBrowser()
        {
            // Player keeps every URL that is opened, so its last entry shows what this call passed
            // on.
            BrowserUtils.PlatformBrowser.OpenURL("https://example.org/help");
            Assert.Equal("https://example.org/help", Player.OpenedUrls.Last());
        }

        [Fact]
        public void FileStorageSavesAndANewInstanceLoadsBack()
        {
            var path = Path.Combine(DataPath, "save", "app.json");
            // Both instances use the same path. The second one sees the values only after Load,
            // which shows that Save wrote them to disk.
            var storage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), path));
            storage.SetString("name", "Ada");
            storage.Set("stars", new System.Collections.Generic.List<int> { 3 });
            storage.Save();

            var reloaded = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), path));
            reloaded.Load();
            Assert.Equal("Ada", reloaded.GetString("name"));
            Assert.Equal(3, reloaded.Get<System.Collections.Generic.List<int>>("stars")[0]);
            reloaded.DeleteKey("name");
            Assert.False(reloaded.HasKey("name"));

            // An absent key returns the given default instead of failing.
            var memory = new MemoryDataStorage();
            memory.SetString("k", "v");
            Assert.Equal(new[] { "k" }, memory.GetAllKeys());
            Assert.Equal("fallback", memory.GetString("missing", "fallback"));
        }

        [Fact]
        public void PlayerPrefsPersistenceKeepsItsKeyRegistry()
        {
            // "app" is the prefix shared by instances. The key list it keeps lets a new instance
            // enumerate the keys that another instance set.
            var persistence = new DataPersistence("app");
            persistence.SetString("a", "1");
            persistence.SetString("b", "2");
            // Saved before a second instance reads, so the values and the key list are already
            // stored.
            persistence.ForceSave();
            var other = new DataPersistence("app");
            Assert.Equal(new[] { "a", "b" }, other.GetAllKeys());
            Assert.Equal("2", other.GetString("b"));
            // A deletion through one instance updates the stored key list, which a third, fresh
            // instance then reads back.
            other.DeleteKey("a");
            Assert.Equal(new[] { "b" }, new DataPersistence("app").GetAllKeys());
            Assert.False(other.HasKey("a"));
        }

        [Fact]
        public void PlayerPrefsPersistenceDeleteAllKeepsAnotherPrefixsData()
        {
            var app = new DataPersistence("app");
            var other = new DataPersistence("other");
            app.SetString("a", "1");
            other.SetString("b", "2");
            // DeleteAll removes only the keys under its own prefix, so the other prefix's value
            // and key list are left intact.
            app.DeleteAll();
            Assert.False(app.HasKey("a"));
            Assert.Equal("2", other.GetString("b"));
            Assert.Equal(new[] { "b" }, new DataPersistence("other").GetAllKeys());
        }

        [Fact]
        public void BsonSerializerRoundTrips()
        {
            var value = new JObject { ["s"] = "x" };
            var bson = new BsonSerializor();
            // Serialize then Deserialize must give back an equal "s" value.
            Assert.Equal("x", bson.Deserialize<JObject>(bson.Serialize(value))["s"].Value<string>());
        }
    }
}
