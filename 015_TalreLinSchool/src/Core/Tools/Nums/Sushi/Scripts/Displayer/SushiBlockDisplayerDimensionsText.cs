/*
 * Places and fills a text label for one side of a sushi block. The label follows the block's
 * rotation. In LateUpdate it counter-rotates the text so it stays upright and, whenever the
 * transform has moved, recomputes which factor to show and where. Only rotations of 0 and 90
 * degrees show the label; any other angle hides it. Both SetValues and the button-visibility
 * setter relayout immediately.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiBlockDisplayerDimensionsText : MonoBehaviour
    {
        /// <summary>
        /// When the grouping buttons are shown, the label is pushed a further 0.45 units away so it
        /// does not overlap them.
        /// </summary>
        public bool GroupingChangeButtonsVisible { set { groupingChangeButtonsVisible = value; UpdateValueAndPosition(); } }
        public UnityEvent Clicked = new UnityEvent();
        [SerializeField] private TextMesh textMesh;
        private float extraOffsetForGroupingChangeButtons = 0.45f;
        [SerializeField] private bool isHorizontalAxisText;
        [SerializeField] private Renderer textMeshRenderer;

        private int multiplier;
        private int multiplicand;

        private bool groupingChangeButtonsVisible;

        void LateUpdate()
        {
            // Layout is skipped while both factors are still zero, that is, before SetValues has
            // given any value.
            if (multiplier == 0 && multiplicand == 0) return;

            if (transform.hasChanged)
            {
                // Clearing the flag means the layout only runs again after the transform changes
                // once more.
                transform.hasChanged = false;
                // Handle update of changed values
                textMesh.transform.localEulerAngles = new Vector3(0, 0, -transform.eulerAngles.z);
                UpdateValueAndPosition();
            }
        }

        private void UpdateValueAndPosition()
        {
            // The negated z rotation is wrapped into 0 to 359. For example, z 270 gives -270,
            // which wraps to 90, and z 90 gives -90, which wraps to 270 and hides the label.
            int angle = Mathf.RoundToInt((-transform.eulerAngles.z) % 360);
            Vector3 extraOffset = Vector3.zero;

            if (angle < 0)
            {
                angle += 360;
            }

            // The horizontal-axis label shows the multiplicand above the block at 0 degrees and
            // the multiplier to its side at 90 degrees. The other label swaps the two.
            if (isHorizontalAxisText)
            {
                if (angle == 90)
                {
                    if (groupingChangeButtonsVisible)
                    {
                        extraOffset = Vector3.left * extraOffsetForGroupingChangeButtons;
                    }

                    textMesh.anchor = TextAnchor.LowerCenter;
                    transform.localPosition = new Vector3(-0.75f, multiplier / 2f, 0f) + extraOffset;
                    textMesh.text = multiplier.ToString();
                    textMesh.gameObject.SetActive(true);
                }
                else if (angle == 0)
                {
                    if (groupingChangeButtonsVisible)
                    {
                        extraOffset = Vector3.up * extraOffsetForGroupingChangeButtons;
                    }

                    textMesh.anchor = TextAnchor.LowerCenter;
                    // For example, multiplicand 4 and multiplier 3 place the label at (1.5, 3.15),
                    // centered over columns 0 to 3, just above the top row.
                    transform.localPosition = new Vector3((float)multiplicand / 2 - 0.5f, multiplier + 0.15f, 0f) + extraOffset;
                    textMesh.text = multiplicand.ToString();
                    textMesh.gameObject.SetActive(true);
                }
                else
                {
                    textMesh.gameObject.SetActive(false);
                }
            }
            else
            {
                if (angle == 90)
                {
                    if (groupingChangeButtonsVisible)
                    {
                        extraOffset = Vector3.down * extraOffsetForGroupingChangeButtons;
                    }

                    textMesh.anchor = TextAnchor.MiddleRight;
                    transform.localPosition = new Vector3((float)multiplicand / 2 - 0.5f, -0.45f, 0f) + extraOffset;
                    textMesh.text = multiplicand.ToString();
                    textMesh.gameObject.SetActive(true);
                }
                else if (angle == 0)
                {
                    if (groupingChangeButtonsVisible)
                    {
                        extraOffset = Vector3.left * extraOffsetForGroupingChangeButtons;
                    }

                    textMesh.anchor = TextAnchor.MiddleRight;
                    transform.localPosition = new Vector3(-0.95f, multiplier / 2f, multiplier + 0.25f) + extraOffset;
                    textMesh.text = multiplier.ToString();
                    textMesh.gameObject.SetActive(true);
                }
                else
                {
                    textMesh.gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// The values are stored and the layout runs immediately, without waiting for the transform
        /// to change.
        /// </summary>
        public void SetValues(int newMultiplier, int newMultiplicand)
        {
            multiplier = newMultiplier;
            multiplicand = newMultiplicand;

            UpdateValueAndPosition();
        }

    }
}
