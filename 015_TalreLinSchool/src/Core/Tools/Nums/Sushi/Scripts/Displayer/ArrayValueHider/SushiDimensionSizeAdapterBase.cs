/*
 * Calls AdaptSize with the sushi's Multiplicand as X and Multiplier as Y in Awake, on every
 * OnValueChange, and on each OnEnable. On first activation it therefore runs twice, since OnEnable
 * follows Awake. OnDestroy unsubscribes only if the sushi still exists.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public abstract class SushiDimensionSizeAdapterBase : MonoBehaviour, ISushiDimensionSizeAdapter
    {
        [SerializeField]
        protected Sushi sushi;

        private void Awake()
        {
            sushi.OnValueChange += AdaptSize;
            AdaptSize(sushi.Multiplicand, sushi.Multiplier);
        }

        private void OnDestroy()
        {
            if (sushi)
                sushi.OnValueChange -= AdaptSize;
        }

        private void OnEnable()
        {
            if (sushi)
                // To refresh the size when the object is reactivated.
                AdaptSize(sushi.Multiplicand, sushi.Multiplier);
        }


        public abstract void AdaptSize(int dimensionX, int dimensionY);
    }
}
