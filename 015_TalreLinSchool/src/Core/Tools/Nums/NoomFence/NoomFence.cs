using System;
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    /// <summary>
    /// The NoomFence is the main noom class, which  number it represents and is used to interact with numbers
    /// </summary>
    public class NoomFence : MonoBehaviour, IPipePlugable
    {
        /// <summary>
        /// Current number of the noom
        /// Represents the number
        /// <remarks>Call SetValue() in order to change this number</remarks>
        /// </summary>
        public int Value { get => value; }

        /// <summary>
        /// Collider in which you can grab the Noom to pick it up
        /// </summary>
        public BoxCollider BoxCollider { get => boxCollider; }

        public event Action<NoomFence> OnRemove;
        public event Action<NoomFence> OnValueChange;
        public event Action<NoomFence, NoomFence, NoomFence> OnSliced;

        /// <summary>
        /// Parent gameobject, that should never be destroyed and which represents the number
        /// </summary>
        public GameObject RootView { get => root; }

        public bool UseFixedColliderHeight { set => useFixedColliderHeight = value; }

        /// <summary>
        /// Sets a fixed height for the trigger (e.g. in Vector2,, Model_TimelayoutSimple
        /// </summary>
        public float FixedColliderHeight { set => fixedColliderHeight = value; }

        public int NumberBase { get => numberBase; set => numberBase = value; }

        //---------------------------------------------------------------------------------------------------------------SERIALIZED
        [SerializeField] private GameObject root;
        [SerializeField] private int numberBase = 10;
        //---------------------------------------------------------------------------------------------------------------PRIVATE
        private int value;


        private bool useFixedColliderHeight;
        [SerializeField] private BoxCollider boxCollider;
        private float fixedColliderHeight = 10f;


        /// <summary>
        /// Sets the number represented in this number
        /// </summary>
        /// <param name="_value">Number to be represented</param>
        public void SetValue(int _value)
        {
            // Name, collider size and listeners are all updated from this one call, so value must
            // be set first.
            this.value = _value;
            this.name = "NoomFence_" + this.value;
            RefreshColliderSize();
            // Listeners such as DraggableNoomFence and NoomFenceAvoidance resize their own
            // colliders here, after this fence's collider.
            this.OnValueChange?.Invoke(this);
        }

        private void RefreshColliderSize()
        {
            SetColliderSize(ComputeColliderSize());
        }

        public void SetColliderSize(Vector2 size)
        {
            if (this.boxCollider != null)
            {
                // Shrunk by 0.2 on each axis and offset by -0.5 on x, matching the column layout.
                // A size of (3,10) gives (2.8,9.8,1), centred at (1,5,0.5).
                this.boxCollider.size = new Vector3(size.x - 0.2f, size.y - 0.2f, 1f);
                this.boxCollider.center = new Vector3(size.x * 0.5f - 0.5f, size.y * 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Returns the size of this noom in terms of the numbers of cube it would take to represent this number.
        /// Example: For number 26 with a base of 10, the size would be (3, 10): the last partial line counts as a full line,
        /// And the For base of 2, it would be (13, 2)
        /// </summary>
        public Vector2 GetSize()
        {
            Vector2 _size = Vector2.zero;
            // Negative values are sized by their magnitude.
            var _value = Mathf.Abs(this.value);
            int quotient = Mathf.FloorToInt((float)_value / numberBase);
            // A partial last column counts as a whole one. For 26 in base 10 the quotient is 2,
            // and the remainder of 6 raises it to 3.
            if (_value % numberBase > 0) quotient++;
            // Once at least one full column exists, the height is the whole base. Otherwise it is
            // the value itself: 7 in base 10 gives (1,7), and 0 gives (0,0).
            int height = Mathf.FloorToInt((float)_value / numberBase) >= 1 ? numberBase : _value % numberBase;
            _size.x = quotient;
            _size.y = height;
            return _size;
        }
        public Vector2 ComputeColliderSize()
        {
            var _size = this.GetSize();
            // With a fixed height set, only the width follows the value.
            if (useFixedColliderHeight) _size.y = fixedColliderHeight;

            return _size;
        }

        public void Sliced(NoomFence _n1, NoomFence _n2)
        {
            this.OnSliced?.Invoke(this, _n1, _n2);
        }

        public void RemoveFromScene()
        {
            this.OnRemove?.Invoke(this);
            // OnRemove fires before destruction so listeners can still read this fence.
            if (this.gameObject != null) GameObject.Destroy(this.gameObject);
        }

        public void PlugInPipe()
        {
            // Only the grab collider is disabled; the fence stays in the scene.
            this.boxCollider.enabled = false;
        }
    }
}
