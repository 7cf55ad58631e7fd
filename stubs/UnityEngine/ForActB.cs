// Additions to the stand-in engine for 015's activities D to M (dice and box blitz quizzes, fraction shapes, symmetry
// drawing, greater-than, grouping machine, mult box), written for this project from their callers. Nothing is rendered
// and there is no physics world: trails, colliders and textures keep what is set on them; a 2D collider answers whether a
// world point lies inside its box or circle.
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
}
