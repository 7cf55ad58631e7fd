/*
 * Resizes an avoidance box collider to the fence's full collider size each time the fence's value
 * changes.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceAvoidance : MonoBehaviour
    {
        [SerializeField] private NoomFence noomFence;
        [SerializeField] private BoxCollider boxColliderAvoidance;
        
        private void Awake()
        {
            noomFence.OnValueChange += RefresfAvoidanceCollider;
        }

        private void RefresfAvoidanceCollider(NoomFence _noomFence)
        {
            var _size = _noomFence.ComputeColliderSize();
            // No border trim is applied, and with this center the box starts half a unit left of
            // the origin.
            boxColliderAvoidance.size = new Vector3(_size.x, _size.y, 1);
            boxColliderAvoidance.center = new Vector3(_size.x * 0.5f - 0.5f, _size.y * 0.5f, 0.5f);
        }
    }
}
