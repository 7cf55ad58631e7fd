using UnityEngine;

namespace TalreLin.CameraPerspective.Scripts
{
    /// <summary>
    /// A perspective camera whose view is shifted off its axis: at a distance d in front of the
    /// camera, the view centre lies lensShift * d away from the camera's x/y.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraPerspective : MonoBehaviour
    {
        public Vector2 lensShift;

        /// <summary>The camera's ray through a screen point, bent by the lens shift per unit of depth.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Ray ray = GetComponent<Camera>().ScreenPointToRay(position);
            return new Ray(ray.origin, ray.direction + transform.rotation * (Vector3)lensShift);
        }
    }

    /// <summary>
    /// Moves an object in depth along the shifted view axis of the scene's CameraPerspective, so
    /// that it keeps its place on screen.
    /// </summary>
    public class TransformPerspective : MonoBehaviour
    {
        [SerializeField] private CameraPerspective cameraPerspective;

        public Vector2 LensShift
        {
            get
            {
                if (cameraPerspective == null) cameraPerspective = FindObjectOfType<CameraPerspective>();
                return cameraPerspective == null ? Vector2.zero : cameraPerspective.lensShift;
            }
        }

        public Vector3 Position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void TranslateZ(float z)
        {
            Position = CameraPerspectiveUtils.TranslateZ(LensShift, Position, z);
        }
    }

    public static class CameraPerspectiveUtils
    {
        public static Vector3 TranslateZ(Vector2 lensShift, Vector3 position, float z)
        {
            return new Vector3(position.x + lensShift.x * z, position.y + lensShift.y * z, position.z + z);
        }
    }
}
