/*
 * Keeps a UI aspect ratio fitter in step with a Sushi block's proportions by listening to its
 * OnValueChange event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiCanvasSizer : MonoBehaviour
    {
        #region FIELDS
        [SerializeField] RectTransform rectTransform;
        [SerializeField] private Sushi sushi;
        [SerializeField] AspectRatioFitter aspectRatioFitter;
        [SerializeField] RectTransform multiplicandTransform;
        #endregion FIELDS

        #region UNITY LIFECYCLE

        void Awake () {
            sushi.OnValueChange += UpdateAspectRatio;
        }

        void OnDestroy()
        {
            sushi.OnValueChange -= UpdateAspectRatio;
        }
        #endregion UNITY LIFECYCLE

        #region PRIVATE
        void UpdateAspectRatio(int _multiplier, int _multiplicand)
        {
            // The ratio is multiplicand over multiplier, so 4 and 2 give 2. Because this is float
            // division, a multiplier of 0 gives infinity, or NaN for 0/0, instead of throwing.
            aspectRatioFitter.aspectRatio = (float)_multiplicand / (float)_multiplier;
        }
        #endregion PRIVATE
    }
}
