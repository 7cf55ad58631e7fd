// Stand-in for UnityEngine (Unity's engine API): members that 036/030 Ralvania.Synchronization, 020 Ralvania.Profiles
// and 037 Ralvania.CloudStorage call and the stand-in engine did not have. Written for this project from its callers.
namespace UnityEngine
{
    public static partial class Random
    {
        // CloudStorageSynchronizer.Settings, ProfileClientStub: a random debug colour within the given HSV ranges.
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
    }

    public static partial class ColorUtility
    {
        // SynchronizerExtensions.DebugMessage: "RRGGBBAA" for a rich-text colour tag.
        public static string ToHtmlStringRGBA(Color color) =>
            $"{Channel(color.r)}{Channel(color.g)}{Channel(color.b)}{Channel(color.a)}";

        static string Channel(float value) => Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
    }

    public sealed partial class Texture2D
    {
        // The cloud storage demos upload a texture's raw RGBA32 bytes; no pixels are written in the stand-in, so they are zero.
        public byte[] GetRawTextureData() => new byte[width * height * 4];
    }
}
