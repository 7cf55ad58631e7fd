/*
 * Draws a varying number of beams between a merger's sushi and another mergeable of the same
 * orientation. At enter it instantiates one beam per unit of the merger's Multiplicand, as
 * children of this object. At each stay event it re-anchors the beams and gives them one shared
 * random colour, and at exit or merge it destroys them all. Beam i is offset by i along one axis,
 * and the side of each piece that receives its extent is chosen by comparing the two pieces'
 * positions.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.FxSnap;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiMergerFXVertical : SushiMergerFXBase
    {
        [SerializeField] private Beam fxBeamprefab;

        private System.Collections.Generic.List<Beam> fxBeams = new System.Collections.Generic.List<Beam>();

        /// <summary>
        /// Creates _count beams from the prefab; a zero or negative count creates none. SetParent
        /// keeps world position by default, so localScale is reset to one afterwards.
        /// </summary>
        private void SetupPool(int _count)
        {
            for (int i = 0; i < _count; i++)
            {
                var fxBeam = Instantiate(fxBeamprefab);
                fxBeam.transform.SetParent(transform);
                fxBeam.transform.localScale = Vector3.one;
                fxBeams.Add(fxBeam);
            }
        }
        
        /// <summary>
        /// Destroys every beam object and empties the list, so the next setup starts from no beams.
        /// </summary>
        private void DestroyPool()
        {
            fxBeams.ForEach(x => Destroy(x.gameObject));  
            fxBeams.Clear();
        }

        protected override void MergeStart(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                SetupPool(_merger.Mergeable.Multiplicand);
            }
        }

        protected override void MergeStay(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                UpdateBeamPosition(_merger, _mergeable);
                var color = new Color(Random.Range(0f, 1.0f), Random.Range(0f, 1.0f), Random.Range(0f, 1.0f), 1.0f);
                fxBeams.ForEach(x => x.SetColor(color));
            }
        }
        
        protected override void MergeExit(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                DestroyPool();
            }
        }
        
        protected override void Merge(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            if (_mergeable.Orientation == _merger.Mergeable.Orientation)
            {
                DestroyPool();
            }
        }
        
        private void UpdateBeamPosition(SushiMergerBase _merger, SushiMergeableBase _mergeable)
        {
            // backUp compares y (merger above the other) and backUp2 compares x (merger to the
            // right). Each one picks which side's Multiplier is added and the sign of the
            // quarter-unit or half-unit nudge.
            var backUp = _merger.transform.position.y > _mergeable.transform.position.y;
            var backUp2 = _merger.transform.position.x > _mergeable.transform.position.x;
            
            for (int i = 0; i < fxBeams.Count; i++)
            {
                Vector3 anchorP1 = new Vector3(0.0f, 0.0f, _merger.transform.position.z + 0.25f);
                Vector3 anchorP2 = new Vector3(0.0f, 0.0f, _mergeable.transform.position.z + 0.25f);
                // Vertical case: beam i sits at x + i on both pieces. For example, with the merger
                // at y 0, Multiplier 3 and the other at y 5 (backUp false), P1.y is 0+3+0.25 =
                // 3.25 and P2.y is 5+0-0.25 = 4.75.
                if (_mergeable.Orientation == SushiMergeableOrientation.VERTICAL)
                {
                    anchorP1.x = _merger.transform.position.x + i;
                    anchorP1.y = _merger.transform.position.y + (backUp == false ? _merger.Mergeable.Multiplier : 0);
                    anchorP1.y += (backUp == true ? (-0.25f) : (0.25f));
                    
                    anchorP2.x = _mergeable.transform.position.x + i;
                    anchorP2.y = _mergeable.transform.position.y + (backUp == false? 0 : _mergeable.Multiplier);
                    anchorP2.y += (backUp == true ? 0.25f : -0.25f);
                }
                else if(_mergeable.Orientation == SushiMergeableOrientation.HORIZONTAL)
                {
                    anchorP1.y = _merger.transform.position.y + i + 0.5f;
                    anchorP1.x = _merger.transform.position.x + (backUp2 == false ? (_merger.Mergeable.Multiplier - 1.0f) : 0);
                    anchorP1.x += (backUp2 == true ? (-0.5f) : (0.5f));
                    
                    anchorP2.y = _mergeable.transform.position.y + i + 0.5f;
                    anchorP2.x = _mergeable.transform.position.x + (backUp2 == false? 0 : _mergeable.Multiplier - 1.0f);
                    anchorP2.x += (backUp2 == true ? 0.5f : -0.5f);
                }
                fxBeams[i].AnchorePoints(anchorP1, anchorP2);
            }
        }
    }
}
