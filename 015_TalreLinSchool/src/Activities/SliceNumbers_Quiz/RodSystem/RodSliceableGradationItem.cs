/*
 * Shows one gradation mark: an arrow sprite and a text label for an integer value. The Set methods
 * write both each field and its shadow copy. Each frame, Update compares the inspector-editable
 * fields with those copies, so a change made directly to a field is applied through the same Set
 * method. Update also cancels any local rotation and, when enabled, keeps the label
 * counter-rotated against the world z rotation.
 */
using TMPro;
using UnityEngine;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceableGradationItem : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private TextMesh text;
        [SerializeField] private SpriteRenderer image;

        [Header("Parameters")]
        [SerializeField] private int value;
        [SerializeField] private UnitSystem.UnitSystem unitSystem;
        [SerializeField] private string unit;
        [SerializeField] private bool displayText;
        [SerializeField] private bool displayArrow;
        [SerializeField] private bool autoRotateText;

        /// <summary>
        /// Hold the last applied state; a field differing from its copy marks a pending change.
        /// </summary>
        private bool displayTextOld;
        private bool displayArrowOld;
        private int valueOld;

        private float lastRotationZ = 0;

        void Update()
        {
            UpdateDisplayText();
            UpdateDisplayArrow();
            UpdateValue();
            UpdateTextAutoRotation();
            // Clearing local rotation leaves the mark turned only by its parents.
            if (transform.localEulerAngles.magnitude > Mathf.Epsilon)
            {
                transform.localEulerAngles = Vector3.zero;
            }
        }

        private void UpdateTextAutoRotation()
        {
            // Work is done only when the world z angle changed since the last frame it was
            // applied.
            if (autoRotateText && lastRotationZ != transform.eulerAngles.z)
            {
                this.text.gameObject.SetZRot(-transform.eulerAngles.z, true);
                lastRotationZ = transform.eulerAngles.z;
                // Left anchoring is used only at exactly zero world rotation; any other angle
                // centres the label.
                this.text.anchor = lastRotationZ == 0 ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
            }
        }

        private void UpdateValue()
        {
            if (value != this.valueOld)
            {
                SetValue(value, this.unitSystem, this.unit);
            }
        }

        private void UpdateDisplayArrow()
        {
            if (displayArrow != displayArrowOld)
            {
                SetDisplayArrow(displayArrow);
            }
        }

        private void UpdateDisplayText()
        {
            if (displayText != displayTextOld)
            {
                SetDisplayText(displayText);
            }
        }

        public int GetValue()
        {
            return value;
        }

        public void SetValue(int value, UnitSystem.UnitSystem unitSystem, string unit)
        {
            this.value = value;
            // Updating valueOld here stops UpdateValue from reapplying the same value next frame.
            this.valueOld = value;
            this.unitSystem = unitSystem;
            this.unit = unit;

            if (unitSystem != null)
            {
                // With a unit system, the label shows the converted value, a space and the unit,
                // e.g. a converted result of 50 with unit "cm" reads "50 cm".
                this.text.text = unitSystem.ConvertValue(value, unit).ToString() + " " + unit;

            }
            else
            {
                this.text.text = value.ToString();
            }
        }

        public void SetDisplayArrow(bool displayArrow)
        {
            this.displayArrow = displayArrow;
            this.displayArrowOld = displayArrow;
            this.image.enabled = displayArrow;
        }

        public void SetDisplayText(bool displayText)
        {
            this.displayText = displayText;
            this.displayTextOld = displayText;
            this.text.gameObject.SetActive(displayText);
        }

        public void SetColor(Color color)
        {
            this.text.color = color;
            this.image.color = color;
        }
    }
}
