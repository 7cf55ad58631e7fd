/*
 * Sets a UI Text's content and colour and plays a shake effect when the text changes. The effect
 * is an animator "shake" trigger plus an optional child particle system. The Text and Animator are
 * fetched on first use, so SetText and SetColor work even before other setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Text))]
    public class ShakeText : MonoBehaviour
    {
        private Animator animator;
        private Text text;

        private ParticleSystem shakeFx;

        private TextGenerator textGen;

        private void Awake()
        {
            textGen = new TextGenerator();
            shakeFx = GetComponentInChildren<ParticleSystem>();
        }

        public void SetText(string txt, bool shake = true)
        {
            if (text == null)
                text = GetComponent<Text>();

            // Returns early when the text is unchanged, so setting the same string again does not
            // shake. Empty or null text is assigned but never shakes.
            if (text.text == txt)
                return;

            text.text = txt;

            if (shake && !string.IsNullOrEmpty(text.text))
                Shake();
        }

        public void SetColor(Color color)
        {
            if (text == null)
                text = GetComponent<Text>();

            text.color = color;

            if (shakeFx != null)
            {
                // The MainModule is a wrapper whose setters write straight to the particle system,
                // so the local copy is enough to recolour it.
                var main = shakeFx.main;
                main.startColor = color;
            }
        }

        private void Shake()
        {
            if (animator == null)
                animator = GetComponent<Animator>();

            animator.SetTrigger("shake");

            if (shakeFx != null)
            {
                // The rect width is set to half the text's preferred width before the particles
                // play. The height is kept.
                var settings = text.GetGenerationSettings(text.rectTransform.rect.size);
                float txtW = textGen.GetPreferredWidth(text.text, settings);
                text.rectTransform.sizeDelta = new Vector2(txtW / 2, text.rectTransform.sizeDelta.y);
                shakeFx.Play();
            }
        }
    }
}
