/*
 * Draws the shared stat data as a table of rows, one per snapshot slot. Each row has a tinted bar,
 * minus and plus buttons, a label button showing the slot's texture and a count, and an
 * add-category button sits below the last row. Refresh first runs CheckLineNumber, which makes the
 * child hierarchy match the slot count, then RefreshLine, which positions and tints every part on
 * each call. RefreshLine finds the parts purely by child index, so it relies on the creation order
 * in CheckLineNumber and on the add button being the last child. FillBar draws the count inside
 * the bar as unit images, or as one merged image for large counts.
 */
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using TalreLin.School.Activities.StatSandbox.Storage;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox.Views.GraphTable {
    public class StatViewTable : StatView
    {

        /// <summary>
        /// Creates each new row's StatBinnable through the container so that component receives its
        /// injections.
        /// </summary>
        [Inject] private IInstantiator instantiator;

        [Header("Specific display data amount")]

        [SerializeField] Sprite lineSprite;

        [SerializeField] Sprite barEdgeSprite;
        [SerializeField] Sprite barUnitSprite;
        [SerializeField] Sprite fullBarSprite;

        /// <summary>
        /// Vertical gap between consecutive rows; added to lineHeight to get the step from one row
        /// to the next.
        /// </summary>
        [SerializeField, Range(0f, 90f)] float interlineHeight = 0f;
        /// <summary>
        /// Height of each row; also the side length of the add-category button.
        /// </summary>
        [SerializeField, Space(10), Range(10f, 100)] private float lineHeight = 20;
        /// <summary>
        /// Left inset of the bar, on top of barOutPadding and separatorThickness; the minus button
        /// ends at this edge.
        /// </summary>
        [SerializeField, Range(0f, 200f)] float labelWidth;
        [SerializeField, Range(0f, 50f)] float customLabelPadding;
        /// <summary>
        /// Right inset of the bar, on top of barOutPadding and separatorThickness; the plus button
        /// starts at this edge.
        /// </summary>
        [SerializeField, Range(0f, 200f)] float totalWidth;
        [SerializeField, Range(0f, 90f)] float separatorThickness;
        [SerializeField, Range(0f, 90f)] float barOutPadding;
        [SerializeField, Range(0f, 90f)] float barInPadding;
        /// <summary>
        /// Horizontal space reserved for each unit inside the bar; units are laid out left to
        /// right, one slot each.
        /// </summary>
        [SerializeField, Range(0f, 100f)] float unitAlotedSpace;
        /// <summary>
        /// Fraction of the bar's height taken by a unit; the rest is split evenly above and below
        /// it.
        /// </summary>
        [SerializeField, Range(0f, 1)] float unitHeightInPercent;
        /// <summary>
        /// Fraction of a unit's slot covered by its image, which is aligned to the slot's right
        /// side.
        /// </summary>
        [SerializeField, Range(0f, 1)] float unitWidthInPercent;
        [SerializeField, Range(0f, 90f)] float paddingLabel;
        [SerializeField, Range(0f, 90f)] float leftMarging;
        [SerializeField, Range(0f, 90f)] float rightMarging;
        /// <summary>
        /// Unit count at which the bar stops drawing separate units and shows one merged sprite;
        /// lower counts draw individual units.
        /// </summary>
        [SerializeField, Range(1f, 100f)] int maxUnitBeforMerge;
        /// <summary>
        /// When set, every fifth unit is drawn as a rotated stroke placed relative to its group of
        /// five rather than in its own slot.
        /// </summary>
        [SerializeField] bool groupUnitBy5 = true;


        /// <summary>
        /// CheckLineNumber must run first, because RefreshLine casts children by index and needs
        /// every row and the add button to exist.
        /// </summary>
        public override void Refresh() {
            RectTransform thisRT = (RectTransform)transform;

            CheckLineNumber(thisRT);

            RefreshLine(thisRT);
        }


        /// <summary>
        /// Each row's vertical offsets come from cumul, which starts at 0 and drops by
        /// interlineHeight + lineHeight per row. With lineHeight 20 and interlineHeight 5, the rows
        /// span 0 to -20, -25 to -45 and -50 to -70. Children are read at the indices
        /// CheckLineNumber gives them: 0 bar, 1 minus button, 2 plus button, 3 label button, 4
        /// count.
        /// </summary>
        void RefreshLine(RectTransform thisRT) {
            float cumul = 0;
            int i = 0;

            if (data.CurrentSnapshotSlotCount > 0) {
                float offset = interlineHeight + lineHeight;

                for (i = 0; i < data.CurrentSnapshotSlotCount; i++) {
                    RectTransform child = (RectTransform)thisRT.GetChild(i);
                    int unitCount = data.GetData(i);

                    child.offsetMin = new Vector2(0f, cumul - lineHeight);
                    child.offsetMax = new Vector2(0f, cumul);

                    RectTransform bar = (RectTransform)child.GetChild(0);
                    // The horizontal insets leave room for the minus and label buttons on the left
                    // and for the plus button and count on the right.
                    bar.offsetMin = new Vector2(barOutPadding + separatorThickness + labelWidth, barOutPadding);
                    bar.offsetMax = new Vector2(-barOutPadding - separatorThickness - totalWidth, -barOutPadding);

                    StatLabel label = data.GetLabel(i);
                    int idxColor = label.idxColor;
                    // The tint follows the label's stored idxColor, not the row index i.
                    Color32 barColor = GetColor(idxColor, ColorType.Edge);
                    var linePhotoshop = child.GetComponent<ImagePhotoshop>();
                    // Rows built without lineSprite have no ImagePhotoshop, so the tint is guarded
                    // here; the buttons below always have one from ConstructButton.
                    if (linePhotoshop) {
                        linePhotoshop.ColorTint = barColor;
                    }

                    RectTransform leftSeparator = (RectTransform)child.GetChild(1);
                    // Read after the bar's offsets are set, so it equals the bar's new inner
                    // height. The buttons, label and count all use it as their side length and
                    // come out square.
                    float height = bar.rect.height;
                    leftSeparator.offsetMin = new Vector2(separatorThickness + labelWidth - height, barOutPadding);
                    leftSeparator.offsetMax = new Vector2(separatorThickness + labelWidth, -barOutPadding);
                    leftSeparator.GetComponent<ImagePhotoshop>().ColorTint = barColor;

                    RectTransform rightSeparator = (RectTransform)child.GetChild(2);
                    rightSeparator.offsetMin = new Vector2(-separatorThickness - totalWidth,
                            barOutPadding);
                    rightSeparator.offsetMax = new Vector2(-separatorThickness - totalWidth + height,
                            -barOutPadding);
                    rightSeparator.GetComponent<ImagePhotoshop>().ColorTint = barColor;

                    RectTransform labelButton = (RectTransform)child.GetChild(3);
                    // The label occupies a height-wide square at the left, inset by paddingLabel
                    // on every side and shifted right by leftMarging.
                    labelButton.offsetMin = new Vector2(barOutPadding + paddingLabel + leftMarging,
                            barOutPadding + paddingLabel);
                    labelButton.offsetMax = new Vector2(barOutPadding + height - paddingLabel + leftMarging,
                            -barOutPadding - paddingLabel);
                    labelButton.GetComponent<ImagePhotoshop>().ColorTint = barColor;


                    RectTransform customLabelRT = (RectTransform)labelButton.GetChild(0);
                    customLabelRT.offsetMin = new Vector2(customLabelPadding, customLabelPadding);
                    customLabelRT.offsetMax = new Vector2(-customLabelPadding, -customLabelPadding);
                    customLabelRT.GetComponent<RawImage>().texture = label.Texture;


                    RectTransform counterRT = (RectTransform)child.GetChild(4);
                    // The count sits in a height-wide box that ends rightMarging inside the right
                    // edge.
                    counterRT.offsetMin = new Vector2(-barOutPadding - height - rightMarging, barOutPadding);
                    counterRT.offsetMax = new Vector2(-barOutPadding - rightMarging, -barOutPadding);
                    Text counter = counterRT.GetComponent<Text>();
                    counter.fontSize = textSize;
                    counter.text = unitCount.ToString();
                    counter.verticalOverflow = VerticalWrapMode.Overflow;

                    // The bar only has an Image if barEdgeSprite was set when the row was created,
                    // so the tint checks the same field.
                    if (barEdgeSprite) {
                        bar.GetComponent<Image>().color = barColor;
                    }

                    if (barUnitSprite) {
                        FillBar(bar, unitCount, barColor);
                    }

                    cumul -= offset;
                }
            }

            // After the loop, cumul is one step below the last row (0 when there are no slots), so
            // the add button takes the next row's place. The inset centres it at lineHeight wide;
            // for example, a width of 300 and a lineHeight of 20 give 140 on each side.
            RectTransform buttonRT = (RectTransform)thisRT.GetChild(thisRT.childCount - 1);
            float buttonInset = (thisRT.rect.width - lineHeight) * 0.5f;
            buttonRT.offsetMin = new Vector2(buttonInset, cumul - lineHeight);
            buttonRT.offsetMax = new Vector2(-buttonInset, cumul);
            // Uses the color index the next slot will receive, which matches the idxColor that
            // RequestAddStatSlot assigns.
            buttonRT.GetComponent<ImagePhotoshop>().ColorTint =
                    GetColor(data.CurrentSnapshotSlotCount, ColorType.Edge);
            // Hidden once the slot count reaches maxBucket.
            buttonRT.gameObject.SetActive(data.CurrentSnapshotSlotCount < maxBucket);
        }

        void CheckLineNumber(RectTransform thisRT) {
            // Top-left pivot, so rows grow downward from the top edge as cumul becomes negative.
            thisRT.pivot = new Vector2(0f, 1f);

            RectTransform button = null;

            // Only a last child carrying the exact name ConstructButton gives the add-category
            // button is treated as that button.
            if (thisRT.childCount > 0) {
                button = (RectTransform)thisRT.GetChild(thisRT.childCount - 1);

                // Check if the last element is the addCategory button.
                if (button.name != "AddCategoButton") {
                    button = null;
                }
            }

            if (button) {
                // Moved out for now so the loops below count only row children and new rows are
                // appended before it.
                button.SetParent(transform.root, true);
                button.gameObject.SetActive(false);
            }

            // Clean up the overflow. Should be only 1:1 or 1:0, but whatever.
            for (int i = thisRT.childCount - 1; i >= data.CurrentSnapshotSlotCount; i--) {
                thisRT.GetChild(i).gameObject.Conditional();
            }

            int j;

            // Check for missing lines.
            // Once again 0 or 1 should be ok.
            for (j = thisRT.childCount; j < data.CurrentSnapshotSlotCount; j++) {
                // Each new row is named by its index; the order of its children below fixes the
                // indices RefreshLine uses.
                var thisLine = new GameObject("Part" + j);

                RectTransform lineRT = thisLine.AddRectransform(thisRT,
                        RectTransformAnchorPosition.MiddleMiddle,
                        RectTransformPivotPosition.MiddleMiddle);

                instantiator.InstantiateComponent<StatBinnable>(thisLine);

                // Without lineSprite the row gets neither an Image nor an ImagePhotoshop.
                if (lineSprite) {
                    var thisImage = thisLine.AddComponent<Image>();
                    thisImage.type = Image.Type.Simple;
                    thisImage.sprite = lineSprite;

                    thisLine.AddComponent<ImagePhotoshop>();
                }

                // Bar childs
                var thisBar = new GameObject("Bar");

                // The bar is child 0 and stretches over the row; RefreshLine sets its actual
                // insets.
                thisBar.AddRectransform(lineRT,
                        RectTransformAnchorPosition.StretchFourCorners,
                        RectTransformPivotPosition.MiddleMiddle);

                if (barEdgeSprite) {
                    var thisImage = thisBar.AddComponent<Image>();
                    thisImage.type = Image.Type.Simple;
                    thisImage.sprite = barEdgeSprite;
                }

                // The minus button becomes child 1, the plus button child 2 and the label child 3.
                // Each button captures j, so row j's buttons always act on slot j.
                ConstructButton(lineRT, RectTransformAnchorPosition.MiddleLeft, ButtonType.MinusUnit, j);
                ConstructButton(lineRT, RectTransformAnchorPosition.MiddleRight, ButtonType.PlusUnit, j);

                RectTransform labelRT = ConstructButton(lineRT, RectTransformAnchorPosition.MiddleLeft, ButtonType.Label, j);

                var customLabel = new GameObject("CustomLabel");

                // CustomLabel is the label button's only child; RefreshLine assigns its texture
                // from the slot's label.
                customLabel.AddRectransform(labelRT,
                        RectTransformAnchorPosition.StretchFourCorners,
                        RectTransformPivotPosition.MiddleMiddle);

                customLabel.AddComponent<RawImage>();

                var counter = new GameObject("Count");

                counter.AddRectransform(lineRT,
                        RectTransformAnchorPosition.MiddleRight,
                        RectTransformPivotPosition.MiddleMiddle);


                // Only font, overflow and alignment are set here; size and text are set on every
                // refresh.
                Text text = counter.AddComponent<Text>();
                text.font = font;
                text.horizontalOverflow = HorizontalWrapMode.Overflow;
                text.alignment = TextAnchor.MiddleCenter;
            }

            // Reattached as the last child. If none was found, a new one is built, and
            // ConstructButton also adds it last under thisRT.
            if (button) {
                button.SetParent(thisRT, true);
                button.gameObject.SetActive(true);
            }
            else {
                ConstructButton(thisRT, RectTransformAnchorPosition.MiddleMiddle, ButtonType.PlusCatego);
            }
        }

        /// <summary>
        /// Keeps the bar's children in step with amount. Below maxUnitBeforMerge they are laid out
        /// as separate unit images; at or above it, a single merged image is used.
        /// </summary>
        void FillBar(RectTransform barRT, int amount, Color32 barColor) {
            float verticalMargin;
            {
                Rect rect = barRT.rect;
                // Centres the units vertically; for example, a bar height of 40 with
                // unitHeightInPercent 0.5 gives 10 above and 10 below.
                verticalMargin = rect.height * (1 - unitHeightInPercent) * 0.5f;
            }

            if (amount < maxUnitBeforMerge) {
                int j;

                // Surplus units are handed off from the end, then missing ones are created, so
                // indices 0 to amount-1 exist for the layout loop.
                for (j = barRT.childCount - 1; j >= amount; j--) {
                    barRT.GetChild(j).gameObject.Conditional();
                }

                for (j = barRT.childCount; j < amount; j++) {
                    var thisUnit = new GameObject("Unit" + j);

                    thisUnit.AddRectransform(barRT,
                            RectTransformAnchorPosition.StretchFourCorners,
                            RectTransformPivotPosition.BottomMiddle);

                    var thisImage = thisUnit.AddComponent<Image>();
                    thisImage.sprite = barUnitSprite;
                    thisImage.type = Image.Type.Simple;
                }

                // With zero units there is nothing to lay out after the trim.
                if (amount == 0) {
                    return;
                }

                float cumul = 0;

                // Each unit advances cumul by unitAlotedSpace. Because units stretch across the
                // bar, offsetMax.x is measured from the right edge, hence the subtraction of
                // barRT.rect.width. With barInPadding 2, unitAlotedSpace 10 and unitWidthInPercent
                // 0.4, unit 0 spans x 8 to 12 and unit 1 spans 18 to 22.
                for (j = 0; j < amount; j++) {
                    var thisChild = (RectTransform) barRT.GetChild(j);

                    // For j = 4, 9 and so on, the position is computed from cumul - 5 *
                    // unitAlotedSpace, and the unit is rotated -75 degrees around z. cumul still
                    // advances one slot afterwards.
                    if (groupUnitBy5 && ((j + 1) % 5 == 0)) {
                        Rect parentRect = ((RectTransform) thisChild.parent).rect;
                        float parentHeight = parentRect.height - (2 * (barInPadding + verticalMargin));

                        thisChild.offsetMin = new Vector2(barInPadding + cumul - 5 * unitAlotedSpace +
                                (unitAlotedSpace * (1 - (unitWidthInPercent * 0.33f))),
                                barInPadding + verticalMargin + (0.4f * parentHeight));
                        thisChild.offsetMax = new Vector2(barInPadding + cumul - 5 * unitAlotedSpace +
                                unitAlotedSpace - barRT.rect.width + (unitWidthInPercent * unitAlotedSpace * 0.66f),
                                -barInPadding - verticalMargin + (4.5f * unitAlotedSpace) - (0.4f * parentHeight));
                        thisChild.rotation = Quaternion.Euler(0f, 0f, -75f);

                    }

                    else {
                        thisChild.offsetMin = new Vector2(barInPadding + cumul +
                                (unitAlotedSpace * (1 - unitWidthInPercent)), barInPadding + verticalMargin);
                        thisChild.offsetMax = new Vector2(barInPadding + cumul + unitAlotedSpace - barRT.rect.width,
                                -barInPadding - verticalMargin);
                    }

                    thisChild.GetComponent<Image>().color = barColor;

                    cumul += unitAlotedSpace;
                }
            }
            else {
                // Reuses child 0, renames it and swaps in fullBarSprite rather than building a new
                // object; the other children are handed off.
                if (barRT.childCount > 0) {
                    for (int i = barRT.childCount - 1; i > 0; i--) {
                        barRT.GetChild(i).gameObject.Conditional();
                    }

                    var thisChild = (RectTransform)barRT.GetChild(0);

                    thisChild.name = "UnitMerged";
                    thisChild.GetComponent<Image>().sprite = fullBarSprite;
                    thisChild.offsetMin = new Vector2(barInPadding + (unitAlotedSpace * (1 - unitWidthInPercent)), barInPadding + verticalMargin);
                    // Negating offsetMin gives equal insets on both sides.
                    thisChild.offsetMax = -thisChild.offsetMin;
                }
                else {
                    // If the bar has no children yet, the merged image is created from scratch.
                    var thisChild = new GameObject("UnitMerged");

                    RectTransform mergedRT = thisChild.AddRectransform(barRT,
                            RectTransformAnchorPosition.StretchFourCorners,
                            RectTransformPivotPosition.BottomMiddle);

                    mergedRT.offsetMin = new Vector2(barInPadding + (unitAlotedSpace * (1 - unitWidthInPercent)), barInPadding + verticalMargin);
                    mergedRT.offsetMax = -mergedRT.offsetMin;

                    var thisImage = thisChild.AddComponent<Image>();
                    thisImage.sprite = fullBarSprite;
                    thisImage.type = Image.Type.Simple;
                    thisImage.color = barColor;
                }
            }
        }
    }
}
