/*
 * Shows one quiz answer as a clickable tile and tracks whether it is picked. Compute fills the
 * tile either as an icon with a caption below or as text alone. SetSelectState sets the flag and
 * the background tint. A pointer click flips the flag and then raises onSelectedAnswer with the
 * answer index and the new state, so the owning question can react.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Mission_Quiz
{
    public class MissionAnswerButton : MonoBehaviour, IPointerClickHandler
    {
        private bool isSelected;
        private int answerIndex;
        [SerializeField]
        private Image spriteRendererBack;
        [SerializeField]
        private Color selectedColor;
        [SerializeField]
        private Color unselectedColor;
        [SerializeField]
        private Image spriteRendererIcon;
        [SerializeField]
        private Text textInButton;
        [SerializeField]
        private Text textUnderButton;

        public event Action<int, bool> onSelectedAnswer;

        private void Awake()
        {
            // Every tile starts in the unselected tint before any state is set.
            spriteRendererBack.color = unselectedColor;
        }

        public bool IsSelected => isSelected;
        public int AnswerIndex => answerIndex;

        /// <summary>
        /// With a sprite, the caption goes under the icon and the in-button text is hidden. With a
        /// null sprite, only the in-button text shows. The index is stored so click events can
        /// report it.
        /// </summary>
        public void Compute(string _text, Sprite _sprite, int _index)
        {
            answerIndex = _index;
            if (_sprite != null)
            {
                spriteRendererIcon.sprite = _sprite;
                textUnderButton.text = _text;
                textUnderButton.gameObject.SetActive(true);
                textInButton.gameObject.SetActive(false);
                spriteRendererIcon.gameObject.SetActive(true);
                spriteRendererIcon.preserveAspect = true;
            }
            else
            {
                textInButton.text = _text;
                spriteRendererIcon.gameObject.SetActive(false);
                textUnderButton.gameObject.SetActive(false);
                textInButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Changes only the flag and the tint and raises no event, so callers can reset tiles from
        /// inside an event handler without triggering themselves again.
        /// </summary>
        public void SetSelectState(bool _value)
        {
            isSelected = _value;
            spriteRendererBack.color = isSelected ? selectedColor : unselectedColor;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SetSelectState(!isSelected);
            if (onSelectedAnswer != null) onSelectedAnswer(answerIndex, isSelected);
        }

    }

}
