/*
 * Slides the expression board in or out by tweening its anchorMin height between showHeight and
 * hideHeight. At the same time it flips an arrow's vertical scale to point the other way.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;


namespace TalreLin.School.Activities.SushiArray_Sandbox
{
    /// <summary>
    /// Board controller.
    /// </summary>
    public class SushiArrayBoardViewController : MonoBehaviour
    {
        #region serializefild

        [SerializeField] private RectTransform boardViewtransform;
        [SerializeField] private RectTransform arrow;
        [SerializeField] private float showHeight = 0.75f;
        [SerializeField] private float hideHeight = 0.95f;

        #endregion

        /// <summary>
        /// Starts true, so SetVisible(true) does nothing until the board has been hidden once.
        /// </summary>
        private bool visible = true;

        /// <summary>
        /// Toggles the visibility of the board.
        /// </summary>
        public void ToggleView()
        {
            SetVisible(!this.visible);
        }

        /// <summary>
        /// Changes the visibility of the board.
        /// </summary>
        /// <param name="visible"></param>
        public void SetVisible(bool visible)
        {
            if (this.visible != visible)
            {
                this.visible = visible;
                // Stops any running tweens first, so quick toggles don't leave two animations
                // fighting over the same values.
                boardViewtransform.DOKill();
                arrow.transform.DOKill();
                // Duration scales with the travel distance: with the defaults, |0.75 − 0.95| × 2 =
                // 0.4 seconds.
                var duration = Mathf.Abs(showHeight - hideHeight) * 2f;
                arrow.transform.DOScale(new Vector3(1, visible ? -1 : 1, 1), duration);
                boardViewtransform.DOAnchorMin(new Vector2(0.05f, visible ? showHeight : hideHeight), duration).SetEase(Ease.InBack);
            }
        }
    }
}
