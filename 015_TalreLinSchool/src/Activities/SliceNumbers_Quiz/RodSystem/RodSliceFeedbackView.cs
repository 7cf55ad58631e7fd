/*
 * Shows a short feedback popup. Show starts a coroutine that sets the label's text and colour,
 * scales the background and then the text in, holds briefly, and scales both out to zero. When
 * asked, it then destroys the popup's own game object. The scale animations overlap, so the
 * sequence waits on each running coroutine before starting a step that depends on it.
 */
using TalreLin.School.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceFeedbackView : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private Text text;
        private void Start()
        {

        }

        private void Update()
        {

        }

        public void Show(string text, Color color, bool autoDestroy)
        {
            StartCoroutine(ShowAnimation(text, color, autoDestroy));
        }

        private IEnumerator ShowAnimation(string textToShow, Color color, bool autoDestroy)
        {
            this.text.text = textToShow;
            this.text.color = color;
            // The background's current x scale is the target for both the background and the text,
            // so the prefab's authored background scale sets the final size of both.
            var targetScale = background.transform.localScale.x;
            var scaleBackground = StartCoroutine(AnimationUtils.Scale(background.transform, 0.15f, targetScale, 0.3f, Ease.BackOut, Ease.BackOut, Ease.BackOut));
            text.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            yield return new WaitForSeconds(0.1f);
            var scaleText = StartCoroutine(AnimationUtils.Scale(text.transform, 0.15f, targetScale, 0.5f, Ease.BackOut, Ease.BackOut, Ease.BackOut));
            yield return new WaitForSeconds(0.5f);
            scaleBackground = StartCoroutine(AnimationUtils.Scale(background.transform, background.transform.localScale.x, 0, 0.25f, Ease.BackIn, Ease.BackIn, Ease.BackIn));
            yield return new WaitForSeconds(0.2f);
            // Waiting on the text's scale-in coroutine keeps its scale-out from starting while it
            // still runs; the background's scale-out, started just before, keeps running
            // meanwhile.
            yield return scaleText;
            scaleText = StartCoroutine(AnimationUtils.Scale(text.transform, text.transform.localScale.x, 0, 0.15f, Ease.BackIn, Ease.BackIn, Ease.BackIn));
            yield return scaleBackground;
            if (autoDestroy)
            {
                GameObject.Destroy(this.gameObject);
            }
        }
    }
}
