/*
 * Keeps a component sized to an array dimension. On Awake it subscribes to the dimension's
 * size-change event and calls the subclass's RefreshSize each time the size changes, and it
 * unsubscribes on destroy.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public abstract class ArrayDimensionInfoAutoSizerBase : MonoBehaviour, IArrayDimensionInfoAutoSizer
    {
        [SerializeField] protected ArrayDimensionInfoBase arrayDimension;

        private void Awake()
        {
            arrayDimension.onArraySizeChange += OnArraySizeChange;
        }

        protected void OnArraySizeChange(IArrayDimensionInfo arrayDimension)
        {
            RefreshSize();
        }

        private void OnDestroy()
        {
            // Unity's bool conversion is false for a destroyed object, so the handler is only
            // removed while the dimension component still exists.
            if (arrayDimension)
            {
                arrayDimension.onArraySizeChange -= OnArraySizeChange;
            }
        }

        public abstract void RefreshSize();
    }
}
