/*
 * Toggles the application between full-screen and windowed mode from a button, and mirrors a set
 * of corner graphics to show the current mode. Start adds the click handler, either shows a fixed
 * shortcut hint or hides it, and applies the corner state once. OnDestroy removes the handler
 * under the same check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Utilities.FullScreenToggle
{
    [RequireComponent(typeof(Button))]
    public class FullScreenToggle : MonoBehaviour
    {
        [SerializeField]
        private Button button = null!;

        [SerializeField]
        private List<RectTransform> corners = null!;

        [SerializeField]
        private Text hint = null!;

        [SerializeField]
        private bool hintEnabled = false;

        private void Start()
        {
            if(IsSupported())
            {
                button.onClick.AddListener(OnButtonClick);

                if(hintEnabled)
                {
                    RefreshHint();
                }
                else
                {
                    hint.gameObject.SetActive(false);
                }
                RefreshDisplay();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if(IsSupported())
            {
                button.onClick.RemoveListener(OnButtonClick);
            }
        }

        private bool IsSupported()
        {
            
            return true;
        }

        private void OnButtonClick()
        {
            Screen.fullScreen = !Screen.fullScreen;
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            StartCoroutine(RefreshDisplayAsync());
        }

        /// <summary>
        /// Unity applies a full-screen change only when the frame finishes. Waiting for two frame
        /// ends lets Screen.fullScreen report the new mode before it is read.
        /// </summary>
        private IEnumerator RefreshDisplayAsync()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // Full screen gives (-1,-1,-1), which flips each corner through its pivot; windowed
            // restores (1,1,1). Any other scale set on the corners is overwritten.
            var scaleSign = Vector3.one * (Screen.fullScreen ? -1 : 1);

            corners.ForEach(c => c.localScale = scaleSign);
        }
        
        private void RefreshHint()
        {
            hint.text = "Alt + Enter";
        }
    }
}
