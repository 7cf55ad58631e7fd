/*
 * Keeps a content transform's uniform scale, a UI slider and two zoom buttons in step. Buttons,
 * mouse scroll and slider drags all change only targetScale, and Update eases the real scale
 * toward it each frame. The slider's 0–1 value maps linearly onto the range from the starting
 * scale to zoomMaxScale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Utilities
{
    public class ZoomSlider : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private Slider slider;
        [SerializeField] private Button zoomInButton;
        [SerializeField] private Button zoomOutButton;
        [SerializeField] private Transform zoomedContent;

        [Header("Parameters")]
        [SerializeField] private float zoomButtonStep = 0.25f;
        [SerializeField] private float zoomMaxScale = 3f;
        [SerializeField] private float zoomSpeed = 0.25f;

        public Transform ZoomContent { set { zoomedContent = value; } get { return zoomedContent; } }

        private float originScale;
        private float targetScale;
        /// <summary>
        /// Set while RefreshSliderValue writes the slider, so the resulting onValueChanged callback
        /// does not feed back into targetScale.
        /// </summary>
        private bool selfChange;

        private void Start()
        {
            originScale = zoomedContent.transform.localScale.x;
            targetScale = originScale;

            slider.onValueChanged.AddListener(OnSliderValueChanged);
            zoomInButton.onClick.AddListener(OnZoomInButtonClicked);
            zoomOutButton.onClick.AddListener(OnZoomOutButtonClicked);
        }

        private void Update()
        {
            UpdateMouseScroll();
            UpdateZoomAnimation();
        }

        private void UpdateZoomAnimation()
        {
            float scale = zoomedContent.localScale.x;
            // SmoothStep with t fixed at 0.3 moves 3·0.09 − 2·0.027 = 0.216 of the remaining gap
            // each frame, so the approach slows as it nears the target and its speed depends on
            // frame rate.
            float newScale = Mathf.SmoothStep(scale, targetScale, 0.3f);

            if (newScale != scale)
            {
                zoomedContent.localScale = new Vector3(newScale, newScale);
            }
        }

        private void UpdateMouseScroll()
        {
            if (Input.mouseScrollDelta.y != 0f)
            {
                targetScale += Input.mouseScrollDelta.y * zoomSpeed;
                // Scroll clamps to a lower bound of 1 rather than originScale, so with a starting
                // scale other than 1 its range differs from the buttons and slider.
                targetScale = Mathf.Clamp(targetScale, 1f, zoomMaxScale);
                RefreshSliderValue();
            }
        }

        private void OnZoomInButtonClicked()
        {
            targetScale += zoomButtonStep;
            targetScale = Mathf.Clamp(targetScale, originScale, zoomMaxScale);
            RefreshSliderValue();
        }

        private void RefreshSliderValue()
        {
            selfChange = true;
            // Normalises the target into 0–1: origin 1, max 3 and target 2 give 0.5; a
            // zoomMaxScale equal to originScale would divide by zero.
            slider.value = (targetScale - originScale) / (zoomMaxScale - originScale);
            selfChange = false;
        }

        private void OnZoomOutButtonClicked()
        {
            targetScale -= zoomButtonStep;
            targetScale = Mathf.Clamp(targetScale, originScale, zoomMaxScale);
            RefreshSliderValue();
        }

        private void OnSliderValueChanged(float value)
        {
            if (!selfChange)
            {
                // Inverse of the slider mapping: value 0.5 with origin 1 and max 3 gives 2.
                targetScale = originScale + (zoomMaxScale - originScale) * value;
                targetScale = Mathf.Clamp(targetScale, originScale, zoomMaxScale);
            }
        }

    }
}
