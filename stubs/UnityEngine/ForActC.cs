// Stands in for the Unity engine types and members that 015's activities NoomCarpet..Osmose (helper actC's folders) call
// and the engine stand-in lacks. There is no physics world: colliders keep what is set on them.
// Written for this project from its callers in 015_TalreLinSchool/src/Activities.

namespace UnityEngine
{
    public partial class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public partial class Material
    {
        /// <summary>No shader declares properties here: a material has the properties that were set on it.</summary>
        public bool HasProperty(string name) => m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name)
            || m_Textures.ContainsKey(name) || (name == "_MainTex" && mainTexture != null);
    }

    public sealed partial class Mesh
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>Drops the vertices, triangles and uvs.</summary>
        public void Clear() { m_Vertices.Clear(); m_Triangles.Clear(); uv = new Vector2[0]; }
    }

    public static partial class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, Mathf.Infinity, -1);
    }
}
