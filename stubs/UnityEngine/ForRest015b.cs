// Additions to the stand-in engine for 015's books, stickers and app (second round), written for this project from
// their callers.
namespace UnityEngine.UI
{
    /// <summary>Lays its children out in a row (nothing is laid out here; spacing and padding are kept).</summary>
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

namespace UnityEngine
{
    public sealed partial class Texture2D
    {
        /// <summary>The pixels as 8-bit colours.</summary>
        public Color32[] GetPixels32() => System.Array.ConvertAll(GetPixels(), c => (Color32)c);
    }
}
