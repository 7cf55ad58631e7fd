// Additions to the stand-in engine for the app services (003, 011, 021, 026, 027, 031, 032, 033), written for this
// project from their callers.
namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The store that installed the app; a stand-alone build has none.</summary>
        public static string installerName => "";
    }

    public partial class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public partial class Renderer
    {
        Material m_Material;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public partial class AudioSource : Behaviour
    {
        /// <summary>Plays nothing: the stand-in has no audio.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
