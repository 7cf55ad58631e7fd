/*
 * Makes a Sushi block draggable. Touch-down and drag are ignored while more than one finger is on
 * the screen. The drag box collider is resized whenever the block's values or orientation change.
 * BornPos clamps positions against bounds shifted by half the block's footprint. Awake subscribes
 * to the block's events, and OnDestroy removes those subscriptions after the base cleanup.
 */
using UnityEngine;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class DraggableSushi : Dragable
    {
        #region FIELDS
        [SerializeField] private Sushi m_MultBlock;
        [SerializeField] private SushiBoxCollider sushiBoxCollider;
        /// <summary>
        /// This is added to the collider size, so by default the drag box is 0.1 smaller than the
        /// block on x and y.
        /// </summary>
        public Vector3 m_BorderCol = new Vector3(-0.1f, -0.1f, 0);

        [SerializeField] private BoxCollider m_BxCol1;
        #endregion FIELDS

        #region INIT

        void Awake()
        {
            m_MultBlock.OnSushiValueChange += RefreshColliders;
            m_MultBlock.OnOrientationChange += RefreshColliders;
            if (sushiBoxCollider && m_BxCol1 != null && sushiBoxCollider.BoxCollider != null)
            {
                // Keeps the drag collider from colliding with the block's own box collider;
                // skipped if any of the three references is missing.
                Physics.IgnoreCollision(m_BxCol1, sushiBoxCollider.BoxCollider);
            }
        }
        #endregion INIT

        #region UNITY LIFECYCLE

        public override void OnTouchDown()
        {
            if (Input.touchCount > 1)
                return;
            
            base.OnTouchDown();
        }

        public override void OnDrag()
        {
            if (Input.touchCount > 1)
                return;

            base.OnDrag();
        }

        void RefreshColliders(Sushi _sushi)
        {
            if (_sushi.IsVertical)
                ComputeVerticalColliders(_sushi);
            else
                ComputeHorizontalColliders(_sushi);
        }

        void ComputeVerticalColliders(Sushi _sushi)
        {
            Vector3 sizeCol = Vector3.zero;

            // Vertical blocks span the multiplicand on x and the multiplier on y. Example:
            // multiplier 3 and multiplicand 4 give size (3.9, 2.9, 1) and center (1.5, 1.5, 0).
            sizeCol = new Vector3(_sushi.Multiplicand, _sushi.Multiplier, 1) + m_BorderCol;

            if (m_BxCol1 != null)
            {
                m_BxCol1.size = sizeCol;
                m_BxCol1.center = new Vector3((_sushi.Multiplicand * .5f) - .5f, (_sushi.Multiplier * .5f), 0);
            }
        }
        
        void ComputeHorizontalColliders(Sushi _sushi)
        {
            Vector3 sizeCol = Vector3.zero;

            // Same as the vertical case with the two axes swapped.
            sizeCol = new Vector3(_sushi.Multiplier, _sushi.Multiplicand, 1) + m_BorderCol;

            if (m_BxCol1 != null)
            {
                m_BxCol1.size = sizeCol;
                m_BxCol1.center = new Vector3((_sushi.Multiplier * .5f) - .5f, (_sushi.Multiplicand * .5f), 0);
            }
        }
        #endregion UNITY LIFECYCLE

        #region BORNING
        public override Vector3 BornPos(Vector3 _pos)
        {
            var trans = GetTransform();
            var pos = _pos;
            // No clamping happens while m_Born is zero. Otherwise each axis is clamped only where
            // its m_Born component is nonzero. When m_BornIsLocal is set and a parent exists, the
            // clamping is done in parent space and the result is turned back into world space.
            if (m_Born != Vector3.zero)
            {
                if (m_BornIsLocal && trans.parent != null)
                {
                    pos = trans.parent.InverseTransformPoint(pos);
                }

                Vector3 bornMin = m_BornMin - m_DecalPos;
                Vector3 bornMax = m_BornMax - m_DecalPos;

                // Both bounds are pulled back by half the footprint; a horizontal block with
                // multiplier 4 and multiplicand 2 shifts them by (2, 1).
                if (!m_MultBlock.IsVertical)
                {
                    bornMin -= new Vector3(m_MultBlock.Multiplier * 0.5f, m_MultBlock.Multiplicand * 0.5f);
                    bornMax -= new Vector3(m_MultBlock.Multiplier * 0.5f, m_MultBlock.Multiplicand * 0.5f);
                }
                else
                {
                    bornMin -= new Vector3(m_MultBlock.Multiplicand * 0.5f, m_MultBlock.Multiplier * 0.5f);
                    bornMax -= new Vector3(m_MultBlock.Multiplicand * 0.5f, m_MultBlock.Multiplier * 0.5f);
                }
                pos.x = m_Born.x != 0 ? Mathf.Clamp(pos.x, bornMin.x, bornMax.x) : pos.x;
                pos.y = m_Born.y != 0 ? Mathf.Clamp(pos.y, bornMin.y, bornMax.y) : pos.y;
                pos.z = m_Born.z != 0 ? Mathf.Clamp(pos.z, bornMin.z, bornMax.z) : pos.z;

                if (m_BornIsLocal && trans.parent != null)
                {
                    pos = trans.parent.TransformPoint(pos);
                }
            }
            return pos;
        }
        #endregion BORNING

        #region HANDLERS
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_MultBlock.OnSushiValueChange -= RefreshColliders;
            m_MultBlock.OnOrientationChange -= RefreshColliders;
        }
        #endregion HANDLERS
    }
}
