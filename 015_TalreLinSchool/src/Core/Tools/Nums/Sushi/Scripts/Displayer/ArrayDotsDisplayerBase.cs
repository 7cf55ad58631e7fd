/*
 * Shows a multiplication as a rectangular array of dots and labels its sides and its total.
 * Compute clears the view, resizes the dots array, refreshes three dimension labels and then
 * raises onViewRefreshed. Clear empties the array and hides every label. A side label is shown
 * only when the side it describes is longer than one, and the center total only when both sides
 * are.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class ArrayDotsDisplayerBase : SushiDisplayer
    {
        #region FIELDS
        /// <summary>
        /// Array whose Size, read after SetSize, drives every label below.
        /// </summary>
        [SerializeField] private DotsArray.DotsArray dotsArray;
        [SerializeField] private ArrayDimensionInfoBase leftDimensionInfo;
        [SerializeField] private ArrayDimensionInfoBase upDimensionInfo;
        [SerializeField] private ArrayDimensionInfoBase centerDimensionInfo;
        #endregion // FIELDS

        /// <inheritdoc />
        public override void Compute(int _multiplier, int _multiplicand)
        {
            // Clearing first hides the labels of the previous product before the new size is
            // applied.
            this.Clear();
            dotsArray.SetSize(_multiplier, _multiplicand);

            RefreshDimensionInfo();

            if (onViewRefreshed != null) onViewRefreshed(this, _multiplier, _multiplicand);
        }

        /// <summary>
        /// Hides all three labels, then re-enables each one whose rule holds. For Size (4, 3) the
        /// left label reads 3, the up label 4 and the center 12; for Size (4, 1) only the up label
        /// shows, reading 4.
        /// </summary>
        protected virtual void RefreshDimensionInfo()
        {
            string leftInformationText = "";
            string upInformationText = "";
            string centerInformationText = "";

            SetDimensionActiveState(leftDimensionInfo, false);
            SetDimensionActiveState(upDimensionInfo, false);
            SetDimensionActiveState(centerDimensionInfo, false);

            if (dotsArray.Size.y > 1) // Horizontal size is useless
            {
                leftInformationText = dotsArray.Size.y.ToString();

                SetDimensionActiveState(leftDimensionInfo, true);
                leftDimensionInfo.SetText(leftInformationText);
                leftDimensionInfo.ArraySize = dotsArray.Size;
            }
            if (dotsArray.Size.x > 1) // Vertical size is useless
            {
                upInformationText = dotsArray.Size.x.ToString();

                SetDimensionActiveState(upDimensionInfo, true);
                upDimensionInfo.SetText(upInformationText);
                upDimensionInfo.ArraySize = dotsArray.Size;
            }
            if (dotsArray.Size.x > 1 && dotsArray.Size.y > 1) // Center information is only relevant is both fields are relevant too
            {
                centerInformationText = (dotsArray.Size.x * dotsArray.Size.y).ToString();

                SetDimensionActiveState(centerDimensionInfo, true);
                centerDimensionInfo.SetText(centerInformationText);
                centerDimensionInfo.ArraySize = dotsArray.Size;
            }
        }

        /// <inheritdoc />
        public override void Clear()
        {
            base.Clear();
            dotsArray.Clear();
            SetDimensionActiveState(leftDimensionInfo, false);
            SetDimensionActiveState(upDimensionInfo, false);
            SetDimensionActiveState(centerDimensionInfo, false);
        }


        /// <summary>
        /// Switches both the GameObject and the label's own visibility so the two stay in step.
        /// </summary>
        private void SetDimensionActiveState(ArrayDimensionInfoBase dimension, bool activeState)
        {
            dimension.gameObject.SetActive(activeState);
            dimension.SetVisible(activeState);
        }
    }
}
