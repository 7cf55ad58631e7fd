/*
 * Shows three beams (up, middle and down) between a merger's sushi and another mergeable, but only
 * when both share the same orientation. The beams are switched on at enter, re-anchored and
 * recoloured at each stay event, and switched off at exit or merge. UpdateBeamPosition computes
 * six anchor points from each side's position and its Multiplier and Multiplicand, with each z
 * offset by 0.25 from that object. The relative position of the two pieces decides which side gets
 * its extent added and which way the half-unit nudges go.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.FxSnap;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiMergerFXHorizontal : SushiMergerFXBase
    {
        /// <summary>
        /// Assigned in the Inspector; every handler touches all three beams, so each one must be
        /// set.
        /// </summary>
        [SerializeField] private Beam fxBeamUp = default;
        [SerializeField] private Beam fxBeamMiddle = default;
        [SerializeField] private Beam fxBeamDown = default;

        protected override void MergeStart(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                fxBeamUp.gameObject.SetActive(true);
                fxBeamMiddle.gameObject.SetActive(true);
                fxBeamDown.gameObject.SetActive(true);
            }
        }

        protected override void MergeStay(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                UpdateBeamPosition(_merger, _mergeable);
                
                // A new colour is drawn on each stay event, so the colour keeps changing for as
                // long as stay keeps firing. All three beams share it.
                var randomColor = new Color(Random.Range(0f, 1.0f), Random.Range(0f, 1.0f), Random.Range(0f, 1.0f), 1.0f);

                fxBeamUp.SetColor(randomColor);
                fxBeamMiddle.SetColor(randomColor);
                fxBeamDown.SetColor(randomColor);
            }
        }
        
        protected override void MergeExit(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                fxBeamUp.gameObject.SetActive(false);
                fxBeamMiddle.gameObject.SetActive(false);
                fxBeamDown.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// A completed merge hides the beams exactly as exit does.
        /// </summary>
        protected override void Merge(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                fxBeamUp.gameObject.SetActive(false);
                fxBeamMiddle.gameObject.SetActive(false);
                fxBeamDown.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Builds each pair of anchors, merger end first and other end second, then passes them to
        /// the three beams. The z values set at the start are kept through both branches.
        /// </summary>
        private void UpdateBeamPosition(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            Vector3 middleUp = new Vector3(0.0f, 0.0f, _merger.transform.position.z + 0.25f);
            Vector3 middleMiddle = new Vector3(0.0f, 0.0f, _merger.transform.position.z + 0.25f);
            Vector3 middleDown = new Vector3(0.0f, 0.0f, _merger.transform.position.z + 0.25f);
            
            Vector3 middleUp2 = new Vector3(0.0f, 0.0f, _mergeable.transform.position.z + 0.25f);
            Vector3 middleMiddle2 = new Vector3(0.0f, 0.0f, _mergeable.transform.position.z + 0.25f);
            Vector3 middleDown2 = new Vector3(0.0f, 0.0f, _mergeable.transform.position.z + 0.25f);

            // Orientation comes from the merger's own mergeable. For a vertical merger, mY takes
            // Multiplier and mX takes Multiplicand, and otherwise they swap. The other mergeable's
            // values are mapped the same way, using the merger's orientation.
            bool isVerticalOnly = _merger.Mergeable.Orientation == SushiMergeableOrientation.VERTICAL;

            float mY = isVerticalOnly ? _merger.Mergeable.Multiplier : _merger.Mergeable.Multiplicand;
            float mX = isVerticalOnly ? _merger.Mergeable.Multiplicand : _merger.Mergeable.Multiplier;

            float mY2 = isVerticalOnly ? _mergeable.Multiplier : _mergeable.Multiplicand;
            float mX2 = isVerticalOnly ? _mergeable.Multiplicand : _mergeable.Multiplier;

            if (isVerticalOnly)
            {
                // backUp is true when the merger lies to the right of the other piece. The
                // merger's x gets +mX only when it is on the left, and the other's x gets +mX2
                // only when the merger is on the right. For example, with the merger at x 0, mX 3
                // and the other at x 5: up is -0.5+0+3 = 2.5 and then 2.0, while up2 is -0.5+5 =
                // 4.5 and then 5.0.
                var backUp = _merger.transform.position.x > _mergeable.transform.position.x;
                
                // Up, middle and down sit 0.25 below the top, at half height, and 0.25 above the
                // bottom; for mY = 4 that is y + 3.75, y + 2 and y + 0.25.
                middleUp.y = _merger.transform.position.y + mY - 0.25f;
                middleUp.x = -0.5f + _merger.transform.position.x + (backUp == false ? mX : 0.0f);

                middleMiddle.y = _merger.transform.position.y + mY * 0.5f;
                middleMiddle.x = -0.5f + _merger.transform.position.x + (backUp == false ? mX : 0.0f);

                middleDown.y = _merger.transform.position.y + 0.25f;
                middleDown.x = -0.5f + _merger.transform.position.x + (backUp == false ? mX : 0.0f);

                middleUp2.y = _mergeable.transform.position.y + mY2 - 0.25f;
                middleUp2.x = -0.5f + _mergeable.transform.position.x + (backUp == true ? mX2 : 0.0f);

                middleMiddle2.y = _mergeable.transform.position.y + mY2 * 0.5f;
                middleMiddle2.x = -0.5f + _mergeable.transform.position.x + (backUp == true ? mX2 : 0.0f);

                middleDown2.y = _mergeable.transform.position.y + 0.25f;
                middleDown2.x = -0.5f + _mergeable.transform.position.x + (backUp == true ? mX2 : 0.0f);
                
                // Moves each end half a unit away from the other end, in whichever direction
                // matches the order of the pieces.
                if (backUp == false)
                {
                    middleUp.x -= 0.5f;
                    middleUp2.x += 0.5f;
                    middleMiddle.x -= 0.5f;
                    middleMiddle2.x += 0.5f;
                    middleDown.x -= 0.5f;
                    middleDown2.x += 0.5f;
                }
                else
                {
                    middleUp.x += 0.5f;
                    middleUp2.x -= 0.5f;
                    middleMiddle.x += 0.5f;
                    middleMiddle2.x -= 0.5f;
                    middleDown.x += 0.5f;
                    middleDown2.x -= 0.5f;
                }
            }
            else
            {
                // backUp is true when the merger lies above the other piece. The merger's y adds
                // mY only when it is not above, and the other's y adds mY2 only when the merger is
                // above. For example, with the merger at y 0, mY 2 and the other at y 4, up is at
                // y 2 and up2 is at y 4.
                var backUp = _merger.transform.position.y > _mergeable.transform.position.y;
                
                middleUp.x = _merger.transform.position.x;
                middleUp.y = _merger.transform.position.y + (backUp == false ? mY : 0.0f);
                
                // The down anchor lies at the far end of the row; with mX = 5 it is 4 units right
                // of the start.
                middleDown.x = middleUp.x + mX - 1.0f;
                middleDown.y = middleUp.y;

                middleUp2.x = _mergeable.transform.position.x;
                middleUp2.y = _mergeable.transform.position.y + (backUp == true ? mY2 : 0.0f);
                
                middleDown2.x = middleUp2.x + mX2 - 1.0f;
                middleDown2.y = middleUp2.y;
                
                // Middle anchors are the midpoints of up and down. Because up and down share a z,
                // each middle anchor keeps its object's z + 0.25.
                middleMiddle = (middleUp + middleDown) / 2;
                middleMiddle2 = (middleUp2 + middleDown2) / 2;
            }

            fxBeamUp.AnchorePoints(middleUp, middleUp2);
            fxBeamMiddle.AnchorePoints(middleMiddle, middleMiddle2);
            fxBeamDown.AnchorePoints(middleDown, middleDown2);
        }
    }
}
