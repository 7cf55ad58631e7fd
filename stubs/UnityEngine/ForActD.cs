// Additions to the stand-in engine for the 015 activities Pancake_Quiz .. WordProblem_Sandbox, written for this project
// from their callers: live particles, material vectors, buttons and keys read by name, 2D physics body type and
// polygon hit test, sprite bounds, canvas scaler matching, UI Mask, button sprite states, grid constraint count, layout
// child alignment, image fill direction, text overflow modes, IMGUI repeat button, texture read-back and wrap mode,
// TextMeshPro alignment. Nothing is drawn: a camera renders nothing, so pixels read back from a render texture are black.
using System;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        Particle[] m_Particles = new Particle[0];

        /// <summary>Copies the live particles into the array; returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, count);
            return count;
        }

        /// <summary>The first size particles of the array become the live particles.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, m_Particles, m_Particles.Length);
        }

        public partial struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public Color32 startColor;
            public float startSize;
        }
    }

    public partial class Material
    {
        public Vector4 GetVector(string name) => m_Vectors.TryGetValue(name, out var value) ? value : Vector4.zero;
        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));
    }

    public static partial class Input
    {
        /// <summary>"Fire1" is the left mouse button, as in Unity's default input axes.</summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && GetMouseButtonDown(0);
        /// <summary>Key by its KeyCode name ("k", "v"...).</summary>
        public static bool GetKeyDown(string name) => GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
        public static bool GetKey(string name) => GetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
    }

    public static partial class GUI
    {
        /// <summary>No control is ever pressed.</summary>
        public static bool RepeatButton(Rect position, string text) => false;
    }

    public partial struct Vector2
    {
        public void Scale(Vector2 scale) { x *= scale.x; y *= scale.y; }
    }

    public sealed partial class Sprite
    {
        /// <summary>Local bounds in world units around a centred pivot.</summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public partial class Rigidbody2D
    {
        RigidbodyType2D m_BodyType;

        public RigidbodyType2D bodyType
        {
            get => isKinematic ? RigidbodyType2D.Kinematic : m_BodyType == RigidbodyType2D.Kinematic ? RigidbodyType2D.Dynamic : m_BodyType;
            set { m_BodyType = value; isKinematic = value == RigidbodyType2D.Kinematic; }
        }
    }

    public partial class PolygonCollider2D
    {
        /// <summary>Point in local space inside the polygon (even-odd rule).</summary>
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public partial class Texture
    {
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed partial class Texture2D
    {
        /// <summary>Reads the rect of RenderTexture.active into the pixels at (destX, destY); nothing was drawn there, so black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>The stand-in has no JPEG encoder.</summary>
        public byte[] EncodeToJPG() => throw new NotSupportedException("JPEG encoding is not stood in for; use PNG");
    }
}

namespace UnityEngine.UI
{
    public partial class CanvasScaler
    {
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public partial struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public partial class Selectable
    {
        public SpriteState spriteState { get; set; }
    }

    public abstract partial class LayoutGroup
    {
        public TextAnchor childAlignment { get; set; }
    }

    public partial class GridLayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public partial class Image
    {
        public bool fillClockwise { get; set; } = true;
    }

    public partial class Text
    {
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    /// <summary>Clips its children to its graphic; the stand-in draws nothing, so it only keeps its setting.</summary>
    public partial class Mask : EventSystems.UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }
}

namespace TMPro
{
    public partial class TMP_Text
    {
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    }
}
