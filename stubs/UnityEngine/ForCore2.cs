// Stands in for the Unity engine members that part 015's Core activity base, quiz views and feedback players call and
// the engine stand-in lacks (IMGUI box and text area, a particle system's particles as
// a script reads, emits and writes them, named texture offsets, a ray test on bounds).
// Written for this project from its callers in 015 (ActivityController.2, FeedbackPlayer, _Quarantine, Soustracter,
// PlaceValueUtilsTestParticles).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Box(Rect position, string text) { }
        public static string TextArea(Rect position, string text) => text;
    }

    /// <summary>
    /// Particles are kept as scripts emit and set them (the live array is ForActD's); the stand-in simulates
    /// none (they neither move nor age), so only particles that a script emitted or set are alive.
    /// </summary>
    public sealed partial class ParticleSystem
    {
        int m_MaxParticles = 1000;

        public int particleCount => m_Particles.Length;

        public partial struct Particle
        {
            public float startLifetime { get; set; }
        }

        public partial struct EmitParams
        {
            public float startLifetime { get; set; }
        }

        public partial struct MainModule
        {
            public float startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public int maxParticles { get => system.m_MaxParticles; set => system.m_MaxParticles = value; }
        }

        /// <summary>Adds count particles, no more than maxParticles in all.</summary>
        public void Emit(EmitParams emitParams, int count)
        {
            var particles = new List<Particle>(m_Particles);
            for (int i = 0; i < count && particles.Count < m_MaxParticles; i++)
                particles.Add(new Particle { startLifetime = emitParams.startLifetime });
            m_Particles = particles.ToArray();
        }
    }

    public partial struct Bounds
    {
        /// <summary>Whether the ray (forward from its origin) passes through the box (slab test).</summary>
        public bool IntersectRay(Ray ray)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Mathf.Abs(direction) < 1e-8f)
                {
                    if (origin < min[axis] || origin > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - origin) / direction, t2 = (max[axis] - origin) / direction;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far && far >= 0f;
        }
    }

    public partial class Material
    {
        readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();

        /// <summary>The offset of the named texture property (zero until set).</summary>
        public Vector2 GetTextureOffset(string name) => m_TextureOffsets.TryGetValue(name, out var offset) ? offset : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => m_TextureOffsets[name] = value;
    }
}
