using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    /// <summary>
    /// Arguments are the value and the number base, in that order.
    /// </summary>
    [System.Serializable] public class NoomFenceDisplayerRefreshEvent : UnityEvent<int, int> { }

    /// <summary>
    /// Base class of displayers
    /// </summary>
    public class NoomFenceDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Subclasses must call base.RefreshView and base.Clear, or these events never fire.
        /// </summary>
        internal NoomFenceDisplayerRefreshEvent Refreshed = new NoomFenceDisplayerRefreshEvent();
        internal UnityEvent Cleared = new UnityEvent();

        [SerializeField] protected NoomFenceDisplayerType displayerType;
        [SerializeField] protected int sortingOrder;

        public NoomFenceDisplayerType DisplayerType => displayerType;
        public int SortingOrder => sortingOrder;

        /// <summary>
        /// Called once the view has to be refreshed
        /// </summary>
        /// <param name="_value">Value of the noom fence</param>
        /// <param name="_numberBase">Number base of the Noom fence</param>
        public virtual void RefreshView(int _value, int _numberBase)
        {
            this.Refreshed.Invoke(_value, _numberBase);
        }

        /// <summary>
        /// Called when the noom fence needs to be cleared
        /// </summary>
        public virtual void Clear()
        {
            this.Cleared.Invoke();
        }
    }
}
