/*
 * A blank number slot that the learner taps to pick. Clear hides the number and shows the
 * placeholder, and SetValue shows the given number and marks the slot filled. A pointer press
 * selects the slot: the two selection images appear and spin in opposite directions in a
 * coroutine, and onSelected tells the listener which slot was picked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    [RequireComponent(typeof(NumberView))]
    public class NumberViewFiller : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        Image selectedBackground0;
        [SerializeField]
        Image selectedBackground1;
        [SerializeField]
        Image background;
        [SerializeField]
        NumberView numberView;
        [SerializeField]
        Text defaultText;

        bool isFilled;

        public System.Action<NumberViewFiller> onSelected;

        Coroutine selectionCoroutine;

        void Start()
        {
            // The placeholder text is set only once, here. Clear and SetValue only toggle whether
            // it is visible.
            defaultText.text = "…";
        }

        public NumberView NumberView
        {
            get { return numberView; }
        }

        public bool IsFilled
        {
            get { return isFilled; }
        }

        public void Clear()
        {
            numberView.ShowText(false);
            defaultText.enabled = true;
            isFilled = false;
        }

        public void SetValue(float _value)
        {
            isFilled = true;
            numberView.SetValue(_value);
            numberView.ShowText(true);
            defaultText.enabled = false;
        }

        public void SetColor(Color _color)
        {
            background.color = _color;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Select(true);
        }

        /// <summary>
        /// Set the selected composant.
        /// </summary>
        /// <param name="_select">true, if the component have to be selected</param>
        public void Select(bool _select = true)
        {
            // Stopping the old coroutine first keeps repeated selects from running two rotations
            // at once. Deselecting stops it too, and then hides the images.
            if (selectionCoroutine != null)
            {
                StopCoroutine(selectionCoroutine);
            }

            if (_select)
            {
                EnableSelectedBackground(true);
                selectionCoroutine = StartCoroutine(UpdateSelectedBackground());

                // Listeners run after the visuals change, and only on select, never on deselect.
                if (onSelected != null)
                {
                    onSelected(this);
                }
            }
            else
            {
                EnableSelectedBackground(false);
            }
        }

        void EnableSelectedBackground(bool _value)
        {
            selectedBackground0.gameObject.SetActive(_value);
            selectedBackground1.gameObject.SetActive(_value);
        }

        IEnumerator UpdateSelectedBackground()
        {
            float rotation = 0;

            while (true)
            {
                selectedBackground0.transform.localRotation = Quaternion.Euler(0, 0, rotation);
                selectedBackground1.transform.localRotation = Quaternion.Euler(0, 0, -rotation);

                // The images turn half a degree per frame, wrapped at 360, so the speed follows
                // the frame rate. At 60 frames per second a full turn takes 12 seconds. The loop
                // only ends when Select stops the coroutine.
                rotation = (rotation + 0.5f) % 360;

                yield return null;
            }
        }
    }
}
