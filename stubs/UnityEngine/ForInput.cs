// Stands in for Unity's Texture2D pixel access (GetPixel(s)/SetPixel(s)/Apply/Resize, TextureFormat) and the ParticleSystem
// members that the number input parts call (main.startColor, Play). Pixels are kept in memory, bottom row first, as Unity
// does; a particle system keeps what is set on it and plays nothing.
// Written for this project from its callers (002, 012, 023, and 015's StatViewSelector).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed partial class Texture2D
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Color[] Pixels => m_Pixels != null && m_Pixels.Length == width * height ? m_Pixels : m_Pixels = new Color[width * height];

        /// <summary>Out-of-range coordinates are clamped to the edge (the default wrap mode).</summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Pixels, colors.Length);
        }

        public void Apply() { }

        /// <summary>New size, contents undefined (cleared here).</summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
            return true;
        }
    }

    public sealed partial class ParticleSystem : Component
    {
        Color m_StartColor = Color.white;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public void Play() => isPlaying = true;

        public partial struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.m_StartColor; set => system.m_StartColor = value.color; }
        }

        public partial struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
            public static implicit operator Color(MinMaxGradient gradient) => gradient.color;
        }
    }
}
