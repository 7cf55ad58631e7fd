/*
 * A drag handle that sets a ModelPointi's value from its own position along the bar's axis. While
 * it is dragged, its rounded coordinate becomes the value, and on release it also snaps to that
 * whole number. Its collider is excluded from the bar's colliders and is resized each time the
 * bar's value changes.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class ModelReglette : MonoBehaviour
    {
        public ModelPointi m_MP;
        public Dragable m_Dgbl;

        [SerializeField] BoxCollider m_BxCol;

        void Awake()
        {
            m_Dgbl.m_DraggedStart += OnStartDrag;
            m_Dgbl.m_Dragged += OnDrag;
            m_Dgbl.m_TouchUp += OnEndDrag;
            m_MP.IgnorCollider(m_BxCol);
            m_MP.m_OnValueChange += ComputeCollider;
        }

        void OnDestroy()
        {
            m_MP.m_OnValueChange -= ComputeCollider;
        }

        /// <summary>
        /// Grows the handle's box backward along the axis with the square root of the value: _off =
        /// min(sqrt(size/2), 4)/2. A size of 8 gives 1, so the box spans -1 to 1. Any size of 32 or
        /// more caps _off at 2, and the far edge always stays at 1.
        /// </summary>
        private void ComputeCollider(int _size)
        {
            Vector3 _size_v3 = Vector3.zero;
            float _off = 0;
            if (m_MP.IsVertical)
            {
                _size_v3 = new Vector3(2,1,1);
                _off = Mathf.Min(Mathf.Sqrt(_size * 0.5f), 4) * .5f;
                _size_v3 = new Vector3(2, 1 + _off, 1);
                m_BxCol.size = _size_v3; 
                m_BxCol.center = new Vector3(0, _size_v3.y*.5f- _off, -.25f);
            }
            else
            {
                _size_v3 = new Vector3(1, 2, 1);
                _off = Mathf.Min(Mathf.Sqrt(_size * 0.5f), 4) * .5f;
                _size_v3 = new Vector3(1 + _off, 2, 1);
                m_BxCol.size = _size_v3;
                m_BxCol.center = new Vector3(_size_v3.x * .5f - _off, 0, -.25f);
            }
            
        }

        void OnDrag()
        {
            if (m_MP.IsVertical)
            {
                m_MP.SetValue(Mathf.RoundToInt(transform.localPosition.y), -1);
            }
            else
            {
                m_MP.SetValue(Mathf.RoundToInt(transform.localPosition.x), -1);
            }
        }

        private void OnStartDrag()
        {
        }

        /// <summary>
        /// Mathf.RoundToInt picks the value, so 3.6 becomes 4, and the handle is then placed at
        /// 4.1, one tenth past the whole number.
        /// </summary>
        private void OnEndDrag()
        {
            if (m_MP.IsVertical)
            {
                var _intPosY = Mathf.RoundToInt(transform.localPosition.y);
                m_MP.SetValue(_intPosY, -1);
                var _po3 = transform.localPosition;
                _po3.y = _intPosY+.1f;
                transform.localPosition = _po3;

            } else
            {
                var _intPosX = Mathf.RoundToInt(transform.localPosition.x);
                m_MP.SetValue(_intPosX, -1);
                var _po3 = this.transform.localPosition;
                _po3.x = _intPosX+.1f;
                transform.localPosition = _po3;
            }
        }
    }
}
