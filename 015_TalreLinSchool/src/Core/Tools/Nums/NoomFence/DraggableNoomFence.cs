/*
 * Keeps two extra box colliders of a draggable noom fence sized to the fence. Awake subscribes to
 * the fence's value changes and stops the two colliders and the fence's own collider from
 * colliding with one another. Each change then recomputes both boxes from the fence's collider
 * size.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class DraggableNoomFence : Dragable
    {

        [SerializeField] private NoomFence noomFence;
        [SerializeField] private BoxCollider boxCollider1;
        [SerializeField] private BoxCollider boxCollider2;
        /// <summary>
        /// Added to the first collider's size; the default trims 0.1 from width and height.
        /// </summary>
        public Vector3 m_BorderCol = new Vector3(-0.1f, -0.1f, 0);
        

        private void Awake()
        {
            noomFence.OnValueChange += ComputeCol_LL;

            if (boxCollider1 != null && noomFence.BoxCollider != null)
                Physics.IgnoreCollision(boxCollider1, noomFence.BoxCollider);
            if (boxCollider2 != null && noomFence.BoxCollider != null)
                Physics.IgnoreCollision(boxCollider2, noomFence.BoxCollider);
            if (boxCollider2 != null && boxCollider1 != null)
                Physics.IgnoreCollision(boxCollider2, boxCollider1);
        }

        private void ComputeCol_LL(NoomFence _noomFence)
        {
            SetColliderSize(_noomFence.ComputeColliderSize());
        }

        public void SetColliderSize(Vector2 size)
        {
            var vSz = new Vector3(size.x, size.y, 1) + m_BorderCol;

            if (boxCollider1 != null)
            {
                boxCollider1.size = vSz;
                boxCollider1.center = new Vector3(size.x * 0.5f - 0.5f, size.y * 0.5f, 0);
            }
            // The second box is 0.5 larger on x and y but has the same x/y center as the first.
            // For size (3, 10) both centers are (1, 5), the sizes are (2.9, 9.9, 1) and (3.5,
            // 10.5, 1), and the second sits at z 0.5.
            vSz = new Vector3(size.x, size.y, 1);

            vSz += new Vector3(0.5f, 0.5f, 0);
            if (boxCollider2 != null)
            {
                boxCollider2.size = vSz;
                boxCollider2.center = new Vector3(vSz.x * 0.5f - 0.75f, vSz.y * 0.5f - 0.25f, 0.5f);
            }
        }
    }
}
