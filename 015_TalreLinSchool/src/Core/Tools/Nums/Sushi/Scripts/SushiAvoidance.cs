/*
 * Sizes an avoidance box collider around a Sushi block and recomputes it whenever the block's
 * values or orientation change.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiAvoidance : MonoBehaviour
    {
        #region FIELDS
        [SerializeField] private Sushi sushi;
        [SerializeField] private BoxCollider boxColliderAvoidance;
        #endregion

        #region UNITY LIFECYCLE
        void Awake()
        {
            sushi.OnSushiValueChange += RefresfAvoidanceCollider;
            sushi.OnOrientationChange += RefresfAvoidanceCollider;
        }

        void OnDestroy()
        {
            sushi.OnSushiValueChange -= RefresfAvoidanceCollider;
            sushi.OnOrientationChange -= RefresfAvoidanceCollider;
        }

        /// <summary>
        /// The box is the block's footprint plus 0.5 on x and y, at z 0.5. Example: a vertical
        /// block with multiplier 3 and multiplicand 4 gives size (4.5, 3.5, 1) and center (1.5,
        /// 1.5, 0.5); a horizontal block swaps the two axes.
        /// </summary>
        void RefresfAvoidanceCollider(Sushi _sushi)
        {
            if (sushi.IsVertical)
            {
                boxColliderAvoidance.size = new Vector3(_sushi.Multiplicand + 0.5f, _sushi.Multiplier + 0.5f, 1f);
                boxColliderAvoidance.center = new Vector3((_sushi.Multiplicand * .5f) - .5f, (_sushi.Multiplier * .5f), 0.5f);
            }
            else
            {
                boxColliderAvoidance.size = new Vector3(_sushi.Multiplier + 0.5f, _sushi.Multiplicand + 0.5f, 1f);
                boxColliderAvoidance.center = new Vector3((_sushi.Multiplier * .5f) - .5f, (_sushi.Multiplicand * .5f), 0.5f);
            }
        }
        #endregion
    }
}
