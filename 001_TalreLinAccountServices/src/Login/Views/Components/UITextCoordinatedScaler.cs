using System.Collections;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Login.Views.Components
{
    /// <summary>
    /// Makes every label in the group use the smallest best-fit font size any of them chose, so
    /// they read as one size.
    /// </summary>
    public class UITextCoordinatedScaler : MonoBehaviour
    {
        [SerializeField] private Text[] textsToCoordinate;

        private void Start()
        {
            // With no labels there is nothing to measure, and ApplySizes would fail on index 0.
            if (textsToCoordinate == null || textsToCoordinate.Length==0)
                return;
            SetSizes();
        }

        private void SetSizes()
        {
            // Get text sizes
            foreach (Text text in textsToCoordinate)
                text.resizeTextMaxSize = 1000;      // for getting accurate value, otherwise it could return max size set by user in Unity editor, that is not accurate size

            // The best-fit size is only known after the text is rebuilt, so it is read a frame
            // later.
            StartCoroutine(WaitFrame());
        }

        private IEnumerator WaitFrame()
        {
            yield return 0;
            ApplySizes();
        }

        private void ApplySizes()
        {
            // Starting from the first label and only lowering keeps the result the group's
            // minimum.
            int minTextSize = textsToCoordinate[0].cachedTextGenerator.fontSizeUsedForBestFit;
            foreach (Text text in textsToCoordinate)
            {
                if (text.cachedTextGenerator.fontSizeUsedForBestFit < minTextSize)
                    minTextSize = text.cachedTextGenerator.fontSizeUsedForBestFit;
            }
            // Apply min size for all text
            foreach (Text text in textsToCoordinate)
            {
                // Capping the max size makes best fit choose this size or smaller, never larger.
                text.resizeTextMaxSize = minTextSize;
            }
        }
    }
}
