// Additions to the stand-in engine for the root files of 016 (touch input, IMGUI debug drawing, camera viewport, raycasts,
// layers, sounds, TextMesh, gizmos, materials, PNG encoding), written for this project from their callers. The player has no touch screen, mouse, keyboard,
// audio device or physics world: nothing is pressed, touched or hit unless a driver sets the input state; IMGUI draws
// nothing and no button is clicked; renderers and sources keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    // NOTE for the merge: services' ForServices.cs declares KeyCode { None, Escape } too; keep this one (it holds both).
    public enum KeyCode { None = 0, Return = 13, Space = 32, Escape = 27, H = 104, K = 107, L = 108, M = 109, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightControl = 305, LeftControl = 306,
        N = 110,
        T = 116,
        B = 98,
        G = 103,
        Backspace = 8,
        Alpha0 = 48,
        C = 99,
        O = 111,
        P = 112,
        Keypad0 = 256,
        Keypad9 = 265,
        R = 114,
        S = 115,
        W = 119,
        V = 118,
        Q = 113,
        A = 97,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        RightShift = 303,
        LeftShift = 304,
    }

    /// <summary>One finger on the screen. TouchCreator writes these private fields by reflection, so keep their names.</summary>
    public partial struct Touch
    {
        int m_FingerId;
        Vector2 m_Position;
        Vector2 m_PositionDelta;
        float m_TimeDelta;
        int m_TapCount;
        TouchPhase m_Phase;

        public int fingerId => m_FingerId;
        public Vector2 position => m_Position;
        public Vector2 deltaPosition => m_PositionDelta;
        public float deltaTime => m_TimeDelta;
        public int tapCount => m_TapCount;
        public TouchPhase phase => m_Phase;
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly bool[] s_ButtonDown = new bool[3], s_ButtonUp = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButtonDown(int button) => s_ButtonDown[button] && ThisFrame(button);
        public static bool GetMouseButtonUp(int button) => s_ButtonUp[button] && ThisFrame(button);
    }

    /// <summary>Immediate-mode GUI: draws nothing, and no control is ever clicked or edited.</summary>
    public static partial class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) => false;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
        public static string TextField(Rect position, string text) => text;
        public static int Toolbar(Rect position, int selected, string[] texts) => selected;
        public static GUISkin skin { get; } = new GUISkin();
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; }
    }

    public static partial class GUIUtility
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public partial struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    /// <summary>No physics world is simulated: a ray meets the enabled colliders of active objects on the mask's layers by
    /// their world boxes (Collider.bounds), the nearest that it enters in front of its origin.</summary>
    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                Bounds box = collider.bounds;
                float entry = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float origin = ray.origin[axis], direction = ray.direction[axis];
                    if (Mathf.Abs(direction) < 1e-8f) { if (origin < box.min[axis] || origin > box.max[axis]) exit = -1f; continue; }
                    float t1 = (box.min[axis] - origin) / direction, t2 = (box.max[axis] - origin) / direction;
                    entry = Mathf.Max(entry, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (entry >= 0f && entry <= exit && entry <= maxDistance && (hitInfo.collider == null || entry < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = collider, distance = entry, point = ray.origin + ray.direction * entry };
            }
            return hitInfo.collider != null;
        }
    }

    public static partial class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }

    /// <summary>The built-in layers of a new Unity project.</summary>
    public partial struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(s_Names, layerName) is int i && i >= 0 && layerName != "" ? i : -1;
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
    }

    public partial class Camera
    {
        /// <summary>Viewport (0..1 across the screen) to world, through the orthographic screen mapping.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = WorldToScreenPoint(position);
            return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        }
        /// <summary>Orthographic ray: from the screen point on the near plane, along the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
    }

    public partial class Collider
    {
        /// <summary>World box of a BoxCollider (its centre and scaled size); other colliders give an empty box at their position.</summary>
        public Bounds bounds => this is BoxCollider box
            ? new Bounds(transform.TransformPoint(box.center), Vector3.Scale(box.size, transform.lossyScale))
            : new Bounds(transform.position, Vector3.zero);
    }

    public partial class Renderer
    {
        public int sortingLayerID { get; set; }
    }

    public partial class LineRenderer
    {
        public void SetVertexCount(int count) => positionCount = count;
    }

    public partial class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public partial class AudioSource : Behaviour
    {
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
    }

    public partial class AudioSource
    {
        public void Stop() => isPlaying = false;
    }

    public enum TextAlignment { Left, Center, Right }

    public partial class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
    }

    public sealed partial class Font
    {
        Material m_Material;

        /// <summary>The font's own material (its glyph atlas), made on first use.</summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public partial class Renderer
    {
        /// <summary>The stand-in makes no per-renderer copies: the shared material is the renderer's material.</summary>
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
    }

    public partial class Material
    {
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
    }

    public sealed partial class ParticleSystem
    {
        /// <summary>Removes the live particles; the stand-in emits none.</summary>
        public void Clear() { }
    }

    public sealed partial class Texture2D
    {
        /// <summary>The pixels as an 8-bit RGBA PNG (top row first, unfiltered rows, zlib-compressed).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var idat = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Optimal, true))
                raw.WriteTo(z);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 6;
            PngChunk(png, "IHDR", header);
            PngChunk(png, "IDAT", idat.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PngChunk(System.IO.Stream png, string type, byte[] data)
        {
            var typed = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
            data.CopyTo(typed, 4);
            var word = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            png.Write(word, 0, 4);
            png.Write(typed, 0, typed.Length);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(word, Crc32(typed));
            png.Write(word, 0, 4);
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed partial class AudioListener : Behaviour
    {
        /// <summary>No audio plays in the stand-in: the spectrum is silent (all zeros).</summary>
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => System.Array.Clear(samples, 0, samples.Length);
    }
}
