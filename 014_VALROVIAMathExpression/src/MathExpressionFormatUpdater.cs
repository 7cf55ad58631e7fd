/*
 * Each frame, keeps the text of a TextMeshPro, TextMesh or UI Text component on this object
 * formatted for the current UI culture while isMathExpression is set. Once the flag is cleared, it
 * converts the text back. originalText and modifiedText remember the last formatted result, so
 * text is reformatted only after something else changes it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VALROVIA.MathExpression {
    public class MathExpressionFormatUpdater : MonoBehaviour {

        [SerializeField] bool isMathExpression = false;

        TextMesh textMesh = null;
        Text text = null;
        TextMeshPro textMeshPro = null;

        string originalText = null;
        string modifiedText = null;

        string DisplayedText {
            get => textMeshPro ? textMeshPro.text : (textMesh ? textMesh.text : (text ? text.text : null));
            set {
                if (textMeshPro) {
                    textMeshPro.text = value;
                } else if (textMesh) {
                    textMesh.text = value;
                } else if (text) {
                    text.text = value;
                }
            }
        }

        /// <summary>
        /// Keeps only the first component found, in the order TextMeshPro, TextMesh, Text. With
        /// none, DisplayedText stays null, which equals the initial modifiedText, so nothing is
        /// ever formatted.
        /// </summary>
        void Start() {
            textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro) return;
            textMesh = GetComponent<TextMesh>();
            if (textMesh) return;
            text = GetComponent<Text>();
        }

        void LateUpdate() {
            if (isMathExpression) {
                RefreshMathFormatting();
            } else {
                ResetMathFormatting();
            }
        }

        void RefreshMathFormatting() {
            var text = DisplayedText;
            // Skips frames where the text is still the output written here. For example, in
            // English "6/2" becomes "6÷2" once and then matches modifiedText on later frames.
            if (text != modifiedText) {
                originalText = text;
                modifiedText = MathExpressionFormatter.Format(text);
                DisplayedText = modifiedText;
            }
        }

        void ResetMathFormatting() {
            var text = DisplayedText;
            // Converts the current text back rather than restoring originalText, so edits made
            // after formatting are kept.
            if (originalText != null && text != originalText) {
                DisplayedText = MathExpressionFormatter.Unformat(text);
                originalText = null;
                modifiedText = null;
            }
        }

    }
}
