// Stands in for Unity's Resources and the plain assets it hands out (TextAsset, Sprite, Texture/Texture2D, AudioClip, Font, Material).
// Assets are read from the folders given to UnityEngine.StandIn.Player.Boot: "<path>.txt/.json/.csv/.properties/.bytes/.xml"
// gives a TextAsset, "<path>.asset.json" a ScriptableObject (its serialized fields as JSON, optional "$type"),
// "<path>.prefab.json" a GameObject prefab ({"name", "components":[{"type","fields"}], "children":[...]}; a field written
// "#Child/Path" links to that object of the same prefab, "#" to its root: the GameObject, or its component of the field's type),
// and an image/audio/font/material file a blank placeholder of that type. Null when absent.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D() { }
    }

    public sealed partial class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        /// <summary>
        /// Both overloads ignore pivot and pixelsPerUnit and keep only the texture and rect; Unity
        /// stores them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
    }

    public sealed partial class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    public sealed partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static partial class Resources
    {
        [ThreadStatic] static int s_LoadingAsset;
        [ThreadStatic] static HashSet<string> s_Loading;
        internal static bool LoadingAsset => s_LoadingAsset > 0;
        internal static string[] Folders = new string[0];
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".properties", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };
        static readonly Dictionary<Type, string[]> PlaceholderExtensions = new Dictionary<Type, string[]>
        {
            { typeof(Sprite), new[] { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".sprite" } },
            { typeof(Texture2D), new[] { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".texture" } },
            { typeof(Texture), new[] { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".texture" } },
            { typeof(AudioClip), new[] { ".wav", ".mp3", ".ogg", ".aiff" } },
            { typeof(Font), new[] { ".ttf", ".otf", ".fontsettings" } },
            { typeof(Material), new[] { ".mat" } },
        };

        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            // One asset per path, whatever type it is asked as; an asset that refers back to one being loaded gets null.
            lock (s_Cache) if (s_Cache.TryGetValue(path, out var cached) && cached && systemTypeInstance.IsInstanceOfType(cached)) return cached;
            s_Loading ??= new HashSet<string>();
            if (!s_Loading.Add(path)) return null;
            try
            {
                var asset = LoadUncached(path, systemTypeInstance);
                if (asset != null) lock (s_Cache) s_Cache[path] = asset;
                return asset;
            }
            finally { s_Loading.Remove(path); }
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        /// <summary>
        /// The file is read synchronously inside this call, so the request already holds the asset
        /// when it is returned; Unity loads it in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { m_Asset = Load(path, type) };

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            var names = new HashSet<string>();
            foreach (var folder in Folders)
            {
                var dir = Path.Combine(folder, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    var name = StripExtension(rel);
                    if (!names.Add(name)) continue;
                    var o = Load(name, systemTypeInstance);
                    if (o != null) result.Add(o);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only the cache entry is dropped here, so the next Load builds a new object from the
        /// file. Unity frees the asset's loaded data and refuses GameObjects and components.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { lock (s_Cache) foreach (var k in s_Cache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) s_Cache.Remove(k); }
        /// <summary>
        /// The cache is left as it is here; Unity unloads assets that nothing references any
        /// longer.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).OfType<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindObjects(type, true).ToArray();

        static string StripExtension(string rel)
        {
            foreach (var ext in new[] { ".asset.json", ".prefab.json" }) if (rel.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return rel.Substring(0, rel.Length - ext.Length);
            var dot = rel.LastIndexOf('.');
            return dot > rel.LastIndexOf('/') ? rel.Substring(0, dot) : rel;
        }

        static Object LoadUncached(string path, Type type)
        {
            foreach (var folder in Folders)
            {
                var basePath = Path.Combine(folder, path);
                var dir = Path.GetDirectoryName(basePath);
                if (!Directory.Exists(dir)) continue;
                var prefix = Path.GetFileName(basePath);
                var files = Directory.GetFiles(dir).Where(f => StripExtension(Path.GetFileName(f)) == prefix).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                foreach (var file in files)
                {
                    var o = LoadFile(file, type, prefix);
                    if (o != null) { o.name = prefix; return o; }
                }
            }
            return null;
        }

        static Object LoadFile(string file, Type type, string name)
        {
            var lower = file.ToLowerInvariant();
            if (lower.EndsWith(".prefab.json"))
            {
                if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type)) return null;
                var go = LoadPrefab(JObject.Parse(File.ReadAllText(file)), name);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (lower.EndsWith(".asset.json"))
            {
                var json = JObject.Parse(File.ReadAllText(file));
                var t = json["$type"] != null ? TypeFinder.Find((string)json["$type"]) : type;
                if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract || !type.IsAssignableFrom(t)) return null;
                json.Remove("$type");
                return ScriptableObject.CreateInstance(t, so => JsonUtility.FromJsonOverwrite(json.ToString(), so));
            }
            if (TextExtensions.Any(e => lower.EndsWith(e)) && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file));
            foreach (var kv in PlaceholderExtensions)
                if (type.IsAssignableFrom(kv.Key) && kv.Value.Any(e => lower.EndsWith(e)) && (type != typeof(Object) || kv.Key != typeof(Texture)))
                {
                    if (kv.Key == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
                    return (Object)Activator.CreateInstance(kv.Key == typeof(Texture) ? typeof(Texture2D) : kv.Key, true);
                }
            return null;
        }

        /// <summary>Builds a prefab asset: a GameObject outside every scene whose behaviours get no messages until it is instantiated.</summary>
        internal static GameObject LoadPrefab(JObject json, string name)
        {
            s_LoadingAsset++;
            try
            {
                var links = new List<(Component comp, string field, string path)>();
                var root = Build(json, name, null, links);
                foreach (var (comp, field, path) in links) Link(root, comp, field, path);
                return root;
            }
            finally { s_LoadingAsset--; }
        }

        /// <summary>Sets a field to an object inside the same prefab (once the whole prefab is built).</summary>
        static void Link(GameObject root, Component comp, string field, string path)
        {
            System.Reflection.FieldInfo info = null;
            for (var t = comp.GetType(); info == null && t != null; t = t.BaseType)
                info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            var target = root.transform.Find(path);
            if (info == null || target == null) { Debug.LogError($"Prefab {root.name}: cannot link {comp.GetType().Name}.{field} to '#{path}'"); return; }
            info.SetValue(comp, info.FieldType == typeof(GameObject) ? target.gameObject : (object)target.GetComponent(info.FieldType));
        }

        static GameObject Build(JObject json, string name, Transform parent, List<(Component, string, string)> links)
        {
            var go = new GameObject((string)json["name"] ?? name);
            if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
            foreach (JObject c in (json["components"] as JArray) ?? new JArray())
            {
                var t = TypeFinder.Find((string)c["type"]);
                if (t == null) { Debug.LogError($"Prefab {name}: component type '{c["type"]}' not found"); continue; }
                var comp = go.GetComponent(t) is Transform tr && t.IsAssignableFrom(tr.GetType()) ? tr : go.AddComponent(t);
                if (comp != null && c["fields"] is JObject fields)
                {
                    foreach (var link in fields.Properties().Where(p => p.Value.Type == JTokenType.String && ((string)p.Value).StartsWith("#")).ToList())
                    {
                        links.Add((comp, link.Name, ((string)link.Value).Substring(1)));
                        link.Remove();
                    }
                    JsonUtility.FromJsonOverwrite(fields.ToString(), comp);
                }
                if (comp is Behaviour b && c["enabled"] != null) b.m_Enabled = (bool)c["enabled"];
            }
            foreach (JObject child in (json["children"] as JArray) ?? new JArray()) Build(child, null, go.m_Transform, links);
            return go;
        }
    }
}
