// Stands in for the Unity engine members that 016's Basket, GeometryBoard and Pancake files call and the other stand-in
// files lack: 2D collider bounds, Rigidbody2D's constraints and detection mode (no physics: values are kept, forces do
// nothing), the transform of a 2D ray hit and its truth value, ParticleSystemRenderer and materials made from a shader found by name.
// Written for this project from its callers.
namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public partial class Collider2D
    {
        /// <summary>World box of a BoxCollider2D (its offset and scaled size); other colliders give an empty box at their position.</summary>
        public Bounds bounds => this is BoxCollider2D box
            ? new Bounds(transform.TransformPoint(box.offset), Vector3.Scale(box.size, transform.lossyScale))
            : new Bounds(transform.position, Vector3.zero);
    }

    public partial class Rigidbody2D
    {
        public RigidbodyConstraints2D constraints { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public void AddForce(Vector2 force) { }
    }

    public partial struct RaycastHit2D
    {
        public Transform transform => collider != null ? collider.transform : null;
        /// <summary>True when the ray hit a collider.</summary>
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public sealed partial class ParticleSystemRenderer : Renderer { }

    public sealed partial class Shader
    {
        /// <summary>A shader by name (shaders are not compiled here: any name gives one).</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
    }
}
