// Stands in for Unity's uGUI controls that UniRx's UI extensions name (InputField, Slider, Scrollbar, ScrollRect,
// Dropdown): each holds its value and raises its onValueChanged/onEndEdit UnityEvent when the value is set.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        [Serializable] public partial class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public partial class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (notify) onValueChanged.Invoke(m_Text);
        }
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        public bool readOnly { get; set; }
        /// <summary>
        /// Focus is set at once here; Unity's InputField only asks to be activated and becomes
        /// focused on a later frame.
        /// </summary>
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() { if (isFocused) { isFocused = false; onEndEdit.Invoke(m_Text); } }
    }

    public partial class Slider : Selectable
    {
        [Serializable] public partial class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            var v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public partial class Scrollbar : Selectable
    {
        [Serializable] public partial class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value { get => m_Value; set { var v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); } }
        public float size { get; set; } = 0.2f;
        public void SetValueWithoutNotify(float input) => m_Value = Mathf.Clamp01(input);
    }

    public partial class ScrollRect : EventSystems.UIBehaviour
    {
        [Serializable] public partial class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] Vector2 m_NormalizedPosition;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// This stores the pair and invokes onValueChanged at once, unlike Unity's ScrollRect,
        /// which moves the content to match and raises the event from its LateUpdate.
        /// </summary>
        public Vector2 normalizedPosition { get => m_NormalizedPosition; set { if (m_NormalizedPosition == value) return; m_NormalizedPosition = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get => m_NormalizedPosition.x; set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        /// <summary>
        /// Does nothing; Unity's ScrollRect clears its scroll velocity.
        /// </summary>
        public void StopMovement() { }
    }

    public partial class Dropdown : Selectable
    {
        [Serializable] public partial class DropdownEvent : UnityEvent<int> { }
        [Serializable] public partial class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public int value { get => m_Value; set { var v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); } }
        /// <summary>
        /// Stores input without clamping, unlike Unity's Dropdown, which clamps it to the option
        /// range as its value setter does.
        /// </summary>
        public void SetValueWithoutNotify(int input) => m_Value = input;
        public void AddOptions(List<string> opts) { foreach (var o in opts) options.Add(new OptionData(o)); }
        public void AddOptions(List<OptionData> opts) => options.AddRange(opts);
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        /// <summary>
        /// Does nothing; Unity's Dropdown copies the selected option's text and image into its
        /// caption.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
