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
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }
}
