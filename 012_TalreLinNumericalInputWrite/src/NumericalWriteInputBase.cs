/*
 * Shared base for handwritten numeric input. Awake links the max-value event and the content's
 * value-changed callback to the abstract hooks. It sends the key controller's enter and delete
 * keys to validation and clearing. Subclasses decide how the boxes map to a value.
 */
using System;
using UnityEngine;

namespace TalreLin.NumericalInput.Write
{
    public abstract class NumericalWriteInputBase<T> : NumericalInputBase<T> where T : IComparable<T>
    {
        [Header("Write Input Settings")]
        [SerializeField]
        protected NumericalWriteInputContent content;
        [SerializeField]
        protected NumericalInputKeyController KeyController;
        [SerializeField]
        private bool isDebug = false;

        protected abstract void ApplyBoxes();

        protected abstract void MaxValueChanged(T value);

        protected override void Awake()
        {
            base.Awake();
            this.onMaxValueChanged += MaxValueChanged;
            this.content.onValueChanged += ApplyBoxes;

            this.KeyController.onEnterKeyDown.AddListener(base.ValidateValue);
            this.KeyController.onDeleteKeyDown.AddListener(base.ClearValue);

            foreach (var box in content.Boxes)
            {
                // Each box needs a NumberRecognitionBoxDebugger component, and isDebug switches it
                // on or off for every box at once.
                box.GetComponent<TalreLin.NumberRecognitionBox.NumberRecognitionBoxDebugger>().enabled = isDebug;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.onMaxValueChanged -= MaxValueChanged;
        }

        public override void ResetValue()
        {
            // Sets the stored value to default, which is 0 for numeric T, and blanks every box
            // through the content.
            this.currentValue = default(T);
            this.content.Clear();
        }
    }
}
