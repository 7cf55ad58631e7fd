/*
 * Keeps a box collider matched to a Sushi block's footprint, resizing it on each value or
 * orientation change. DraggableSushi reads it through the BoxCollider property to ignore
 * collisions with its drag collider.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiBoxCollider : MonoBehaviour
    {
        #region FIELDS
        [SerializeField] private Sushi sushi;
        [SerializeField] private BoxCollider boxCollider;
        #endregion

        #region PROPERTIES
        public BoxCollider BoxCollider
        {
            get
            {
                return boxCollider;
            }
        }
        #endregion

        #region UNITY LIFECYCLE
        void Awake()
        {
            sushi.OnSushiValueChange += RefreshColliderSize;
            sushi.OnOrientationChange += RefreshColliderSize;
        }

        /// <summary>
        /// The box is 0.2 smaller than the footprint on x and y, with its center at depth 0.5.
        /// Example: a horizontal block with multiplier 4 and multiplicand 2 gives size (3.8, 1.8,
        /// 1) and center (1.5, 1, 0.5).
        /// </summary>
        void RefreshColliderSize(Sushi _sushi)
        {
            Vector3 _center = Vector3.zero;
            Vector3 _size = Vector3.zero;

            if (sushi.IsVertical)
            {
                _size = new Vector3(_sushi.Multiplicand - .2f, _sushi.Multiplier - .2f, 1f);
                _center = new Vector3((_sushi.Multiplicand * .5f) - .5f, (_sushi.Multiplier * .5f), 0.5f);
            }
            else
            {
                _size = new Vector3(_sushi.Multiplier - .2f, _sushi.Multiplicand - .2f, 1f);
                _center = new Vector3((_sushi.Multiplier * .5f) - .5f, (_sushi.Multiplicand * .5f),0.5f);
            }

            boxCollider.size = _size;
            boxCollider.center = _center;
        }

        void OnDestroy()
        {
            sushi.OnSushiValueChange -= RefreshColliderSize;
            sushi.OnOrientationChange -= RefreshColliderSize;
        }

        private void SetActive(bool active)
        {
            boxCollider.enabled = active;
        }
        #endregion
    }
}
