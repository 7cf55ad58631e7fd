/*
 * Shows recognition internals while enabled. On each `onValidated` it lists every class score with
 * three decimals and displays the 28×28 input texture. Enabling subscribes to the event and
 * disabling unsubscribes, and both toggle the optional output widgets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.NumberRecognitionBox
{
    public class NumberRecognitionBoxDebugger : MonoBehaviour
    {
        [SerializeField] private NumberRecognitionBox recognitionBox;
        [SerializeField] private RawImage imageOutput;
        [SerializeField] private Text textOutput;

        private void OnEnable() => SetEnabled(true);
        private void OnDisable() => SetEnabled(false);

        private void SetEnabled(bool enabled)
        {
            if (imageOutput != null)
                imageOutput.gameObject.SetActive(enabled);
            if (textOutput != null)
                textOutput.gameObject.SetActive(enabled);

            if (enabled)
                recognitionBox.onValidated += DisplayResult;
            else
                recognitionBox.onValidated -= DisplayResult;
        }

        private void DisplayResult(int value)
        {
            if (textOutput != null)
            {
                textOutput.text = "";
                // Results are read from the box rather than from the event value, which carries
                // only the chosen index.
                var results = recognitionBox.Results;
                for (var i = 0; i < results.Length; i++)
                {
                    var t = results[i];
                    textOutput.text += $"{i.ToString()}" + $" : {t:F3}\n";
                }
            }

            if (imageOutput != null)
            {
                var sourceTexture = recognitionBox.OutputTexture;
                // Copies the pixels into a fresh texture, because `OutputTexture` is a single
                // instance that the next recognition overwrites.
                var tempTexture = new Texture2D(sourceTexture.width, sourceTexture.height, sourceTexture.format, false);
                tempTexture.SetPixels(sourceTexture.GetPixels());
                tempTexture.Apply();
                imageOutput.texture = tempTexture;
            }
        }
    }
}
