/*
 * Draws the current snapshot as a bar chart inside its own RectTransform. Refresh caches the
 * largest count. CheckBarNumber then brings the child objects in line with the slot count,
 * RefreshBars sizes and colors each bar and its label and places the add button, and
 * RefreshGraduation aligns the axis with the rounded maximum that RefreshBars computed. The
 * refresh methods find objects by child index, so the layout built in CheckBarNumber must hold:
 * one bar per slot first and the add button last; each bar holds Units, Count and Label in that
 * order. Counts below maxUnitBeforMerge draw one image per unit, and larger ones draw one merged
 * image.
 */
using System;
using UnityEngine;
using Zenject;

using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using UnityEngine.UI;

using TalreLin.School.Activities.StatSandbox.Storage;

namespace TalreLin.School.Activities.StatSandbox.Views.GraphBar
{
    // ----------------------------------------------------------------------
    public class StatViewBar : StatView
    {
        /// <summary>
        /// Used to add StatBinnable through Zenject so that component's injected fields are filled.
        /// </summary>
        [Inject] private IInstantiator instantiator;
        // bar constants
        [Header("Specific display gradation")]
        [SerializeField] private StatGradation gradation;
        [Header("Specific display data amout")]
        [SerializeField] private Sprite barUnitSprite;
        [SerializeField] private Sprite fullBarSprite;
        [SerializeField, Range(10, 100)] private float barWidth;
        [SerializeField, Range(0, 90)] private float barIntercolumn;
        [SerializeField, Range(50, 1000)] private float graphHeight;
        [SerializeField, Range(0, 90)] private float barDigitDistance;
        /// <summary>
        /// Fractions of a unit's cell that its image covers; the rest is split into equal margins
        /// on both sides.
        /// </summary>
        [SerializeField, Range(0, 1)] private float unitWidthInPercent;
        [SerializeField, Range(0, 1)] private float unitHeightInPercent;
        /// <summary>
        /// Once the snapshot's largest count reaches this, every bar switches from separate unit
        /// images to one merged image, even bars with small counts.
        /// </summary>
        [SerializeField, Range(1, 100)] private int maxUnitBeforMerge;
        /// <summary>
        /// Copied from the data in Refresh, so all bars in one refresh use the same unit mode.
        /// </summary>
        private int maxData;
        // label constants
        [Header("Specific display label")]
        [SerializeField] private Sprite labelSprite;
        [SerializeField, Range(50, 500)] private float labelHeight;
        [SerializeField, Range(0, 100)] private float labelBarDistance;
        [SerializeField, Range(0, 100)] private float labelButtonPadding;
        [SerializeField, Range(0, 100)] private float addRemoveButtonPadding;
        [SerializeField, Range(-100, 100)] private float betweenButtonDistance;
        [SerializeField, Range(0, 50)] private float customLabelPadding;
        [SerializeField, Range(-50, 50)] private float decalLabel;
        [SerializeField, Range(-50, 50)] private float decalButton;

        // ==========================================================================
        public override void Refresh()
        {
            RectTransform thisRT = (RectTransform)transform;
            maxData = data.MaxData;
            int maxIdxYAxes;

            // Order matters: the children must exist before RefreshBars reads them by index, and
            // RefreshBars yields the axis top that RefreshGraduation needs.
            CheckBarNumber(thisRT);
            RefreshBars(thisRT, out maxIdxYAxes);
            RefreshGraduation(thisRT, maxIdxYAxes);
        }

        // ==========================================================================
        private void CheckBarNumber(RectTransform thisRT)
        {
            // make pivot bottom left
            thisRT.pivot = Vector2.zero;
            Vector2 offsetMax = thisRT.offsetMax;
            // When the anchors span the parent vertically, height equals parent height plus
            // offsetMax.y minus offsetMin.y, so this makes the graph exactly graphHeight tall.
            offsetMax.y = thisRT.offsetMin.y + graphHeight - ((RectTransform) thisRT.parent).rect.height;
            thisRT.offsetMax = offsetMax;

            // get current (add) button
            RectTransform buttonRT = null;
            // The add button, when present, is the last child; detaching it keeps it out of the
            // trimming loop and out of the bar count.
            if (thisRT.childCount > 0)
            {
                buttonRT = thisRT.GetChild(thisRT.childCount-1) as RectTransform;
                if (buttonRT.name != "AddCategoButton")
                    buttonRT = null;
            }
            if (buttonRT)
            {
                buttonRT.SetParent(null);
                buttonRT.gameObject.SetActive(false);
            }

            // remove extra bars
            for (int i = thisRT.childCount-1; i >= data.CurrentSnapshotSlotCount; --i)
            {
                // Destroy is deferred, so removed bars stay children until the frame ends;
                // re-appending the add button after them still leaves it last.
                Destroy(thisRT.GetChild(i).gameObject);
            }

            // create missing bars
            for (int i = thisRT.childCount; i < data.CurrentSnapshotSlotCount; ++i)
            {
                // construct bar
                GameObject newBarGO = new GameObject("Part"+i);
                RectTransform barRT = newBarGO.AddRectransform(thisRT, RectTransformAnchorPosition.StretchLeftCorners, RectTransformPivotPosition.BottomMiddle);
                instantiator.InstantiateComponent<StatBinnable>(newBarGO);

                // construct bar unit container
                GameObject unitContainer = new GameObject("Units");
                RectTransform unitContainerRT = unitContainer.AddRectransform(barRT);
                // Zero offsets size the unit container to its anchors within the bar.
                unitContainerRT.offsetMin = unitContainerRT.offsetMax = Vector2.zero;

                // construct bar number
                GameObject numberGO = new GameObject("Count");
                RectTransform numberRt = numberGO.AddRectransform(barRT, RectTransformAnchorPosition.BottomMiddle, RectTransformPivotPosition.BottomMiddle);
                Text number = numberGO.AddComponent<Text>();
                number.font = font;
                number.alignment = TextAnchor.LowerCenter;
                number.verticalOverflow = VerticalWrapMode.Overflow;
                number.horizontalOverflow = HorizontalWrapMode.Overflow;

                // construct label image
                GameObject labelImageGO = new GameObject("Label");
                RectTransform labelImageRT = labelImageGO.AddRectransform(barRT, RectTransformAnchorPosition.StretchBottomCorners, RectTransformPivotPosition.TopMiddle);
                labelImageGO.AddComponent<Image>().sprite = labelSprite;
                labelImageGO.AddComponent<ImagePhotoshop>();

                // construct label buttons
                RectTransform labelButtonChangeIconRT = ConstructButton(labelImageRT, RectTransformAnchorPosition.BottomMiddle, ButtonType.Label, i);
                // The minus and plus buttons follow the change-icon button, which is the order
                // RefreshLabel reads back as the label's children 0, 1 and 2.
                ConstructButton(labelImageRT, RectTransformAnchorPosition.MiddleRight, ButtonType.MinusUnit, i);
                ConstructButton(labelImageRT, RectTransformAnchorPosition.BottomLeft, ButtonType.PlusUnit, i);

                // construct label content
                GameObject customLabelGO = new GameObject("CustomLabel");
                RectTransform customLabelRT = customLabelGO.AddRectransform(labelButtonChangeIconRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.MiddleMiddle);
                // Receives the label's texture in RefreshLabel.
                customLabelGO.AddComponent<RawImage>();
            }

            // create add button
            if (buttonRT)
            {
                buttonRT.SetParent(thisRT);
            }
            else
            {
                // A new add button is built only when none was found.
                ConstructButton(thisRT, RectTransformAnchorPosition.MiddleRight, ButtonType.PlusCatego, 0);
            }
        }

        // ==========================================================================
        private void RefreshBars(RectTransform thisRT, out int maxIdxYAxes)
        {
            maxIdxYAxes = 0;
            // Each category takes barWidth plus barIntercolumn, with half a gap before the first
            // bar.
            float currentX = barIntercolumn / 2;
            // update bars
            if (data.CurrentSnapshotSlotCount > 0)
            {
                float categoWidth = barIntercolumn + barWidth;
                int max = data.MaxData;
                int maxNumberOnGradation = (gradation != null) ? gradation.GetMeaningfullNextLargeUnit(max) : Mathf.Max(max, 1);
                // Rounds the maximum up to a multiple of the step: max 23 with step 10 gives 30,
                // while max 20 stays 20. Without a gradation, the step is the maximum itself (at
                // least 1), so the axis top equals the maximum and 0 stays 0.
                maxIdxYAxes = (((max % maxNumberOnGradation == 0) ? 0 : 1) + max / maxNumberOnGradation) * maxNumberOnGradation;
                // Height per count unit: graphHeight 300 over an axis of 30 gives 10; a zero axis
                // gives flat bars.
                float intervalHeight = (maxIdxYAxes > 0) ? graphHeight / maxIdxYAxes : 0;

                for (int s = 0; s < data.CurrentSnapshotSlotCount; ++s)
                {
                    RectTransform barRT = thisRT.GetChild(s) as RectTransform;
                    int amount = data.GetData(s);
                    barRT.offsetMin = new Vector2(currentX, 0);
                    // The top offset starts at minus graphHeight and rises one interval per unit,
                    // so in the 300-over-30 example a count of 23 gives a bar 230 tall when its
                    // anchors span the graph's height.
                    barRT.offsetMax = new Vector2(currentX + barWidth, -graphHeight + (intervalHeight * amount));

                    // Color comes from the label's idxColor, not from the bar's position.
                    Color32 barColor = GetColor(data.GetLabel(s).idxColor, ColorType.Edge);
                    if (barUnitSprite)
                    {
                        // refresh each unit
                        FillBar(barRT, amount, barColor);
                    }
                    // refresh label
                    RefreshLabel((RectTransform)barRT.GetChild(2), barColor, data.GetLabel(s));

                    currentX += categoWidth;
                }
            }

            // refresh add button
            RectTransform plusRT = thisRT.GetChild(thisRT.childCount - 1) as RectTransform;
            // Half the height difference between the label strip and the square add button, which
            // centres the button on the middle of the label strip.
            float labelButtonDecal = (labelHeight - barWidth) * 0.5f;

            plusRT.offsetMin = new Vector2(currentX, -labelBarDistance - barWidth - labelButtonDecal);
            plusRT.offsetMax = new Vector2(currentX + barWidth, -labelBarDistance - labelButtonDecal);

            // Tinted with the color index equal to the slot count, and hidden once maxBucket slots
            // exist.
            plusRT.GetComponent<ImagePhotoshop>().ColorTint = GetColor(data.CurrentSnapshotSlotCount, ColorType.Edge);
            plusRT.gameObject.SetActive(data.CurrentSnapshotSlotCount < maxBucket);
        }

        // ==========================================================================
        private void FillBar(RectTransform barRT, int amount, Color32 barColor)
        {
            // Adjust units amount
            CheckUnitNumber(barRT.GetChild(0) as RectTransform, amount);
            // Sequentialy refresh each unit
            RefreshUnits(barRT, amount, barColor);
        }

        // ==========================================================================
        private void CheckUnitNumber(RectTransform unitContainerRT, int amount)
        {
            // no merge : create / destroy unit
            if (maxData < maxUnitBeforMerge)
            {
                // Coming back from merged mode, the single merged image is reused as the first
                // unit instead of being destroyed.
                if (unitContainerRT.childCount == 1 && unitContainerRT.GetChild(0).name == "UnitMerged")
                {
                    // transform it into a unit
                    Transform unitMerged = unitContainerRT.GetChild(0);
                    unitMerged.name = "Unit" + 0;
                    unitMerged.GetComponent<Image>().sprite = barUnitSprite;
                }
                // destroy extra boxes
                for (int i = unitContainerRT.childCount - 1; i >= amount; --i)
                {
                    // Surplus images beyond the count are passed to Del.Conditional, highest index
                    // first.
                    Del.Conditional(unitContainerRT.GetChild(i).gameObject);
                }

                // create missing boxes
                for (int i = unitContainerRT.childCount; i < amount; ++i)
                {
                    // create unit image
                    GameObject unitNewGO = new GameObject("Unit" + i);
                    unitNewGO.AddRectransform(unitContainerRT);
                    Image unitImage = unitNewGO.AddComponent<Image>();
                    unitImage.sprite = barUnitSprite;
                    unitImage.type = Image.Type.Simple;
                }
            }
            // merge condition
            else
            {
                // merge unit if not yet
                if (unitContainerRT.childCount > 0)
                {
                    // destroy each visible unit
                    for (int u = unitContainerRT.childCount - 1; u > 0; --u)
                    {
                        // Every image except the first goes to Del.Conditional; the first becomes
                        // the merged image, and an empty container gets a new one.
                        Del.Conditional(unitContainerRT.GetChild(u).gameObject);
                    }

                    // transform first unit into merged unit
                    Transform unitMerged = unitContainerRT.GetChild(0);
                    unitMerged.name = "UnitMerged";
                    unitMerged.GetComponent<Image>().sprite = fullBarSprite;
                }
                else
                {
                    // create merged unit
                    GameObject unitNewGO = new GameObject("UnitMerged");
                    unitNewGO.AddRectransform(unitContainerRT);
                    Image unitImage = unitNewGO.AddComponent<Image>();
                    unitImage.sprite = fullBarSprite;
                    unitImage.type = Image.Type.Simple;
                }
            }
        }

        // ==========================================================================
        private void RefreshUnits(RectTransform barRT, int amount, Color32 barColor)
        {
            RectTransform unitContainerRT = barRT.GetChild(0) as RectTransform;
            RectTransform numberRT = barRT.GetChild(1) as RectTransform;

            // refresh each unit
            if (amount > 0)
            {
                float barHeight = barRT.rect.height;
                float barWidth = barRT.rect.width;
                // Each unit gets an equal share of the bar: a bar 230 tall with a count of 23
                // gives 10 per unit.
                float unitHeight = barHeight / amount;
                float currentY = 0;
                // Horizontal margin per side: width 40 at unitWidthInPercent 0.8 leaves 4 on each
                // side.
                float halfUnitBoxDecalWidth = barWidth * (1 - unitWidthInPercent) / 2;

                if (maxData < maxUnitBeforMerge)
                {
                    // refresh each unit
                    float halfUnitBoxDecalHeight = unitHeight * (1 - unitHeightInPercent) / 2;
                    // Vertical margin per side: a cell 10 tall at 0.8 leaves 1 above and below, so
                    // each box is 8 tall.
                    for (int a = 0; a < amount; ++a)
                    {
                        // resize unit
                        RectTransform unitRT = unitContainerRT.GetChild(a) as RectTransform;
                        unitRT.offsetMin = new Vector2(halfUnitBoxDecalWidth, currentY + halfUnitBoxDecalHeight);
                        // offsetMax is measured from the top anchor, so subtracting barHeight
                        // converts the cell's top (currentY plus unitHeight above the bottom) into
                        // a top offset.
                        unitRT.offsetMax = new Vector2(-halfUnitBoxDecalWidth, -barHeight + currentY + unitHeight - halfUnitBoxDecalHeight);

                        // define unit color
                        unitRT.GetComponent<Image>().color = barColor;
                        currentY += unitHeight;
                    }
                }
                else
                {               
                    // refresh first unit
                    RectTransform unitRT = unitContainerRT.GetChild(0) as RectTransform;
                    // Zero vertical offsets make the merged image fill the container's height,
                    // with only the horizontal margins applied.
                    unitRT.offsetMin = new Vector2(halfUnitBoxDecalWidth, currentY);
                    unitRT.offsetMax = new Vector2(-halfUnitBoxDecalWidth, currentY);

                    // define unit color
                    unitRT.GetComponent<Image>().color = barColor;
                }
            }
            // refresh number
            numberRT.offsetMin = new Vector2(0, barDigitDistance);
            // The 1-unit height works because lower-center alignment and vertical overflow let the
            // text draw upward past its rect.
            numberRT.offsetMax = new Vector2(0, barDigitDistance + 1);        // height don't matter
            Text number = numberRT.GetComponent<Text>();
            number.color = barColor;
            number.fontSize = textSize;
            number.text = amount.ToString();
        }

        // ==========================================================================
        private void RefreshGraduation(RectTransform thisRT, int amount)
        {
            // check gradation
            if (!gradation) return;

            RectTransform gradationRT = gradation.transform as RectTransform;
            Vector2 gradationOffsetMin = gradationRT.offsetMin;
            Vector2 gradationOffsetMax = gradationRT.offsetMax;
            // Copies the graph's vertical offsets onto the gradation so both span the same height.
            gradationOffsetMin.y = thisRT.offsetMin.y;
            gradationOffsetMax.y = thisRT.offsetMax.y;
            gradationRT.offsetMin = gradationOffsetMin;
            gradationRT.offsetMax = gradationOffsetMax;

            // amount here is the rounded axis top from RefreshBars, not a bar count.
            gradation.RefreshGradation(amount);
            gradation.RefreshGraphBase(thisRT);
        }

        // ==========================================================================
        private void RefreshLabel(RectTransform labelRT, Color32 barColor, StatLabel label)
        {
            // Children are read in the order CheckBarNumber built them: change-icon, minus, plus.
            RectTransform labelButtonChangeIconRT = labelRT.GetChild(0) as RectTransform;
            RectTransform labelButtonMinuRT = labelRT.GetChild(1) as RectTransform;
            RectTransform labelButtonPlusRt = labelRT.GetChild(2) as RectTransform;

            // base label
            labelRT.offsetMin = new Vector2(0, -labelBarDistance - labelHeight);
            // The label strip is labelHeight tall and sits labelBarDistance below its anchors.
            labelRT.offsetMax = new Vector2(0, -labelBarDistance);
            labelRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;

            // change label button
            float labelSize = labelRT.rect.width - 2 * labelButtonPadding;
            // Square change-icon button: a label 100 wide with padding 10 gives 80 by 80, shifted
            // vertically by decalLabel.
            labelButtonChangeIconRT.offsetMin = new Vector2(labelButtonPadding, -labelButtonPadding - labelSize +decalLabel);
            labelButtonChangeIconRT.offsetMax = new Vector2(-labelButtonPadding, -labelButtonPadding +decalLabel);
            labelButtonChangeIconRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;

            // change label button custom label
            RectTransform customLabelRT = labelButtonChangeIconRT.GetChild(0) as RectTransform;
            customLabelRT.offsetMin = new Vector2(customLabelPadding, customLabelPadding);
            customLabelRT.offsetMax = new Vector2(-customLabelPadding, -customLabelPadding);

            // Reading Texture decodes saved image data, or creates a white texture on first use.
            customLabelRT.GetComponent<RawImage>().texture = label.Texture;

            // add remove buttons
            // width computation
            float buttonSize = (labelRT.rect.width - betweenButtonDistance) * 0.5f - 2 * addRemoveButtonPadding;
            // minus label button
            labelButtonMinuRT.offsetMin = new Vector2(addRemoveButtonPadding, addRemoveButtonPadding + decalButton);
            // Two equal square buttons share the width: width 100, spacing 10 and padding 5 give
            // (100 − 10) / 2 − 10 = 35.
            labelButtonMinuRT.offsetMax = new Vector2(addRemoveButtonPadding + buttonSize, addRemoveButtonPadding + buttonSize + decalButton);
            labelButtonMinuRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;

            // plus label button
            labelButtonPlusRt.offsetMin = new Vector2(-addRemoveButtonPadding - buttonSize, addRemoveButtonPadding + decalButton);
            // Each button is inset by addRemoveButtonPadding from its own anchor and raised by
            // decalButton; minus extends toward positive x and plus toward negative x.
            labelButtonPlusRt.offsetMax = new Vector2(-addRemoveButtonPadding, addRemoveButtonPadding + buttonSize + decalButton);
            labelButtonPlusRt.GetComponent<ImagePhotoshop>().ColorTint = barColor;
        }
    }
}
