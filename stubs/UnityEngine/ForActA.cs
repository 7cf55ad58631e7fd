// Stands in for the Unity engine members that the 015 activities A to Cu call and the engine stand-in lacks: particle
// start size and lifetime, Canvas sorting layer, the UI GraphicRaycaster, GridLayoutGroup's constraint and start
// corner, frustum planes of a camera (Plane, GeometryUtility) and key reads by key name.
// Written for this project from its callers. Nothing is simulated or drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
    }

    public sealed partial class Canvas
    {
        public string sortingLayerName { get; set; } = "Default";
    }

    public partial struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }

    public static partial class GeometryUtility
    {
        /// <summary>The six planes around what the camera sees (left, right, bottom, top, near, far), normals pointing
        /// inside. The stand-in's cameras map the screen orthographically, so the frustum is a box.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            float h = camera.orthographicSize, w = h * camera.aspect;
            Vector3 At(float x, float y, float z) => t.position + t.rotation * new Vector3(x, y, z);
            return new[]
            {
                new Plane(t.right, At(-w, 0, 0)), new Plane(-t.right, At(w, 0, 0)),
                new Plane(t.up, At(0, -h, 0)), new Plane(-t.up, At(0, h, 0)),
                new Plane(t.forward, At(0, 0, camera.nearClipPlane)), new Plane(-t.forward, At(0, 0, camera.farClipPlane)),
            };
        }

        /// <summary>True when the box is at least partly on the inner side of every plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                Vector3 farthest = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
                if (plane.GetDistanceToPoint(farthest) < 0) return false;
            }
            return true;
        }
    }

    public static partial class Input
    {
        /// <summary>Key by its name, as Unity names keys: "1" is the digit key above the letters, others by KeyCode name.</summary>
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Raycasts against the canvas graphics; nothing is drawn here, so it finds nothing (BaseRaycaster's default).</summary>
    public partial class GraphicRaycaster : BaseRaycaster { }

    public partial class GridLayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Corner startCorner { get; set; }
        public Constraint constraint { get; set; }
    }
}
