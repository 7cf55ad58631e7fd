// Stands in for the Unity engine members that part 016 (valrovia, TALRETRA, TalreLin utilities) calls and the
// engine stand-in lacks: they keep what is set on them and do nothing else unless noted.
// Written for this project from its callers in 016.
namespace UnityEngine
{
    public partial class SpriteRenderer
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine
{
    public sealed partial class Texture2D
    {
        /// <summary>Takes the size from a PNG header (the stand-in decodes no pixels); false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG and fills the pixels; here JPG data gives false
            // and only width and height change.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }
}

namespace UnityEngine
{
    public partial struct Vector3
    {
        /// <summary>Unity's critically damped spring, applied per axis.</summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float vx = currentVelocity.x, vy = currentVelocity.y, vz = currentVelocity.z;
            var result = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime),
                Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime), Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime));
            currentVelocity = new Vector3(vx, vy, vz);
            return result;
        }
    }

    public partial class MeshRenderer : Renderer { }

    /// <summary>Holds vertices and triangles (per submesh) as set.</summary>
    public sealed partial class Mesh : Object
    {
        readonly System.Collections.Generic.List<Vector3> m_Vertices = new System.Collections.Generic.List<Vector3>();
        readonly System.Collections.Generic.Dictionary<int, int[]> m_Triangles = new System.Collections.Generic.Dictionary<int, int[]>();
        public Vector3[] vertices { get => m_Vertices.ToArray(); set { m_Vertices.Clear(); m_Vertices.AddRange(value); } }
        public int[] triangles { get => GetTriangles(0); set => m_Triangles[0] = value; }
        public void SetVertices(System.Collections.Generic.List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetTriangles(System.Collections.Generic.List<int> inTriangles, int submesh) => m_Triangles[submesh] = inTriangles.ToArray();
        public int[] GetTriangles(int submesh) => m_Triangles.TryGetValue(submesh, out var t) ? t : new int[0];
    }

    public partial class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        /// <summary>The mesh of this filter (created on first use).</summary>
        public Mesh mesh { get => m_Mesh ?? (m_Mesh = new Mesh()); set => m_Mesh = value; }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16, ScaleX = 32,
        ScaleY = 64, ScaleZ = 128, AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048, SizeDeltaX = 4096,
        SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY, AnchoredPosition3D = AnchoredPosition | AnchoredPositionZ,
        Scale = ScaleX | ScaleY | ScaleZ, AnchorMin = AnchorMinX | AnchorMinY, AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax, SizeDelta = SizeDeltaX | SizeDeltaY, Pivot = PivotX | PivotY,
    }

    /// <summary>Marks which RectTransform properties a layout drives (an editor aid; it only keeps the list).</summary>
    public struct DrivenRectTransformTracker
    {
        System.Collections.Generic.List<(Object driver, RectTransform rect, DrivenTransformProperties props)> m_Driven;
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
            => (m_Driven ??= new System.Collections.Generic.List<(Object, RectTransform, DrivenTransformProperties)>()).Add((driver, rectTransform, drivenProperties));
        public void Clear() => m_Driven?.Clear();
    }

    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    /// <summary>A colour ramp: Evaluate blends the two keys around time (alpha included).</summary>
    [System.Serializable]
    public partial class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0) return Color.white;
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; i++)
                if (time <= colorKeys[i].time)
                    return Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, time));
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static partial class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public struct UIVertex
    {
        public Vector3 position; public Color32 color; public Vector4 uv0;
    }

    public struct TextGenerationSettings
    {
        public Font font; public int fontSize; public Vector2 generationExtents; public float scaleFactor; public bool richText;
    }

    /// <summary>
    /// Lays text out as the stand-in has no font metrics: every glyph is a fontSize*0.6 by fontSize quad (4 vertices,
    /// top-left first), lines are fontSize apart from the top-left of the extents; spaces, tabs and line breaks get no quad.
    /// </summary>
    public sealed partial class TextGenerator
    {
        readonly System.Collections.Generic.List<UIVertex> m_Verts = new System.Collections.Generic.List<UIVertex>();
        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { m_Verts.Capacity = initialCapacity * 4; }
        public System.Collections.Generic.IList<UIVertex> verts => m_Verts;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            float w = settings.fontSize * 0.6f, h = settings.fontSize, x = -settings.generationExtents.x / 2f, left = x, y = settings.generationExtents.y / 2f;
            // Rich text tags, wrapping and scaleFactor are ignored, so the characters of a tag
            // such as <b> get quads and long lines run past the extents; with richText on, Unity's
            // generator makes no quads for tags.
            foreach (var c in str ?? "")
            {
                if (c == '\n') { x = left; y -= h; continue; }
                if (c != ' ' && c != '\t' && c != '\r')
                    foreach (var p in new[] { new Vector3(x, y), new Vector3(x + w, y), new Vector3(x + w, y - h), new Vector3(x, y - h) })
                        m_Verts.Add(new UIVertex { position = p });
                if (c != '\r') x += w;
            }
            return true;
        }

        /// <summary>Width of the longest line.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (var line in (str ?? "").Split('\n')) longest = Mathf.Max(longest, line.TrimEnd('\r').Length);
            return longest * settings.fontSize * 0.6f;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutGroup : ILayoutController { }

    public partial class Text
    {
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public partial class Shadow : EventSystems.UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public partial class Outline : Shadow { }

    public partial class Text
    {
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
            => new TextGenerationSettings { font = font, fontSize = fontSize, generationExtents = extents, scaleFactor = canvas != null ? canvas.scaleFactor : 1f, richText = supportRichText };
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026,
        BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, MidlineLeft = 4097, Midline = 4098,
        MidlineRight = 4100, CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
    }
}

namespace TMPro
{
    public partial class TMP_Text
    {
        public float fontSize { get; set; } = 36f;
        public float outlineWidth { get; set; }
        public UnityEngine.Color32 outlineColor { get; set; }
    }
}

namespace UnityEngine
{
    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static partial class Application
    {
        static readonly System.Collections.Generic.Dictionary<LogType, StackTraceLogType> s_StackTraceLogTypes = new System.Collections.Generic.Dictionary<LogType, StackTraceLogType>();
        public static StackTraceLogType GetStackTraceLogType(LogType logType) => s_StackTraceLogTypes.TryGetValue(logType, out var t) ? t : StackTraceLogType.ScriptOnly;
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => s_StackTraceLogTypes[logType] = stackTraceType;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>No physics world: forces move nothing.</summary>
    public partial class Rigidbody
    {
        public float mass { get; set; } = 1f;
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public static partial class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity, -1);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, -1);
    }

    public partial class SpriteRenderer
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public partial class AudioSource
    {
        public float pitch { get; set; } = 1f;
    }

    public partial class TrailRenderer
    {
        public bool emitting { get; set; } = true;
    }

    public struct CharacterInfo
    {
        public int advance;
        public int glyphHeight;
    }

    /// <summary>No glyph atlas: each character is fontSize*0.6 wide and fontSize tall (TextGenerator's layout).</summary>
    public sealed partial class Font
    {
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            // This always returns true, and a size of 0 gives an advance and height of 0; Unity
            // returns false for a character not requested into the font texture and uses the
            // font's own size when size is 0.
            info = new CharacterInfo { advance = Mathf.RoundToInt(size * 0.6f), glyphHeight = size };
            return true;
        }
    }
}

namespace UnityEngine
{
    public static partial class Gizmos
    {
        /// <summary>
        /// Draws nothing; Unity draws the cube in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static partial class Input
    {
        static readonly bool[] s_ButtonHeld = new bool[3];

        /// <summary>Whether the mouse button is held (between the driver mouse's Press and Release).</summary>
        public static bool GetMouseButton(int button) => s_ButtonHeld[button];
    }
}
