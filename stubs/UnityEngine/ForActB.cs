// Additions to the stand-in engine for 015's activities D to M (dice and box blitz quizzes, fraction shapes, symmetry
// drawing, greater-than, grouping machine, mult box), written for this project from their callers. Nothing is rendered
// and there is no physics world: trails, colliders, particles, texts, layout groups and textures keep what is set on them; a 2D collider
// answers whether a world point lies inside its box or circle; "Fire1" is the left mouse button.
using System.Globalization;

namespace UnityEngine
{
    public static partial class ColorUtility
    {
        /// <summary>Parses "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA"; anything else gives false and clear black.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 0);
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var doubled = new System.Text.StringBuilder();
                foreach (char c in hex) doubled.Append(c).Append(c);
                hex = doubled.ToString();
            }
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public partial class TrailRenderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public partial class MeshCollider : Collider { }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public partial class Texture
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public partial class Collider2D
    {
        /// <summary>Whether the world point lies inside the collider's shape.</summary>
        public bool OverlapPoint(Vector2 point) => ContainsLocal(transform.InverseTransformPoint(point));

        /// <summary>Point in the collider's local space; colliders without a shape here contain nothing.</summary>
        internal virtual bool ContainsLocal(Vector2 p) => false;
    }

    public partial class BoxCollider2D
    {
        internal override bool ContainsLocal(Vector2 p) => Mathf.Abs(p.x - offset.x) <= size.x / 2 && Mathf.Abs(p.y - offset.y) <= size.y / 2;
    }

    public partial class CircleCollider2D
    {
        internal override bool ContainsLocal(Vector2 p) => (p - offset).magnitude <= radius;
    }

    public partial struct Rect
    {
        public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
    }

    public sealed partial class ParticleSystem
    {
        bool m_PlayOnAwake = true;

        public partial struct MainModule
        {
            public bool playOnAwake { get => system.m_PlayOnAwake; set => system.m_PlayOnAwake = value; }
        }
    }

    public static partial class Input
    {
        public static bool GetButton(string buttonName) => buttonName == "Fire1" && GetMouseButton(0);
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && GetMouseButtonUp(0);
    }

    public sealed partial class Texture2D
    {
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => ReadPixels(source, destX, destY);
    }
}

namespace TMPro
{
    public partial class TextMeshPro
    {
        /// <summary>Left, top, right and bottom margins of the text box.</summary>
        public UnityEngine.Vector4 margin { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract partial class HorizontalOrVerticalLayoutGroup
    {
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }
}
