// Stands in for the Unity engine members that part 015's Core activity base, quiz views and feedback players call and
// the engine stand-in lacks (IMGUI box and text area, a particle system's live particle count, named texture offsets).
// Written for this project from its callers in 015 (ActivityController.2, FeedbackPlayer, _Quarantine, Soustracter).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Box(Rect position, string text) { }
        public static string TextArea(Rect position, string text) => text;
    }

    public sealed partial class ParticleSystem
    {
        /// <summary>The stand-in simulates no particles, so none are alive.</summary>
        public int particleCount => 0;
    }

    public partial class Material
    {
        readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();

        /// <summary>The offset of the named texture property (zero until set).</summary>
        public Vector2 GetTextureOffset(string name) => m_TextureOffsets.TryGetValue(name, out var offset) ? offset : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => m_TextureOffsets[name] = value;
    }
}
