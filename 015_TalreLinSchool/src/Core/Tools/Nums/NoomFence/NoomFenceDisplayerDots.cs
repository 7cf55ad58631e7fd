/*
 * Draws a noom fence as columns of stacked rods in its number base, and fades the column
 * background while merges or overlaps happen. RefreshView rebuilds every column under rootRods,
 * forces the fence's collider to a fixed height of 10 and re-subscribes to the mergeable and
 * merger events; Clear undoes all three. Columns are built from a prefab whose first child is the
 * background and whose second child is the rod template. All backgrounds share one material, so
 * each alpha tween fades the whole fence at once.
 */
using DG.Tweening;
using TalreLin.School.Activities.Time_Sandbox;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    /// <summary>
    /// Main displayer of NumBox, displaying the NoomFence as cubes, in a given base
    /// </summary>
    public class NoomFenceDisplayerDots : NoomFenceDisplayer
    {
        [SerializeField] private GameObject noomFenceDotsRepresentationPrefab;
        [SerializeField] private GameObject rootRods;
        [SerializeField] private NoomFence noomFence;
        [SerializeField] private NoomFenceMerger noomFenceMerger;
        [SerializeField] private NoomFenceMergeable noomFenceMergeable;

        [Header(
            "The following don't need to be asigned, they are SerializeField so that they can be cloned when the parent is cloned")]
        [SerializeField] private Material backgroundMaterial;
        [SerializeField] private Transform background;

        /// <summary>
        /// Rod color for a column, indexed by how many rods that column holds (0 to 10).
        /// </summary>
        private readonly string[] colorsForDigits = new string[]
        {
            "000000ff", // 0
            "8366b9ff", // 1
            "ffb400ff", // 2
            "ff0000ff", // 3
            "8eb200ff", // 4
            "bab4aeff", // 5
            "ff6000ff", // 6
            "00a8ffff", // 7
            "ff7dd3ff", // 8
            "8f5449ff", // 9
            "000000ff", // 10
        };

        private void Awake()
        {
            // Cloning the material here keeps alpha tweens from changing the asset or other fences
            // that use it.
            if (backgroundMaterial != null)
                backgroundMaterial = Instantiate(backgroundMaterial);
        }

        private void AddListeners()
        {
            noomFenceMergeable.mergeStarts += HandleMergeStarts;
            noomFenceMergeable.mergeComplete += HandleMergeComplete;
            noomFenceMergeable.startsTouchingOtherNoomfence += HandleStartsTouchingOtherNoomfence;
            noomFenceMergeable.stopsTouchingOtherNoomfence += HandleStopsTouchingOtherNoomfence;

            noomFenceMerger.onEnter += HandleNoomFenceMergableEnter;
            noomFenceMerger.onExit += HandleNoomFenceMergableExit;
        }

        private void RemoveListeners()
        {
            noomFenceMergeable.mergeStarts -= HandleMergeStarts;
            noomFenceMergeable.mergeComplete -= HandleMergeComplete;
            noomFenceMergeable.startsTouchingOtherNoomfence -= HandleStartsTouchingOtherNoomfence;
            noomFenceMergeable.stopsTouchingOtherNoomfence -= HandleStopsTouchingOtherNoomfence;
            noomFenceMerger.onEnter -= HandleNoomFenceMergableEnter;
            noomFenceMerger.onExit -= HandleNoomFenceMergableExit;
        }

        public override void RefreshView(int _value, int _numberBase)
        {
            // Removing before adding keeps repeated refreshes from stacking duplicate handlers.
            RemoveListeners();
            AddListeners();
            noomFence.UseFixedColliderHeight = true;
            noomFence.FixedColliderHeight = 10f;

            rootRods.ClearAllChild();
            // Full columns come first, then one partial column. 26 in base 10 gives quotient 2 and
            // remainder 6, so there are columns of 10 at x 0 and 1 and a column of 6 at x 2; zero
            // or negative values draw nothing.
            if (_value > 0)
            {
                var quotient = Mathf.FloorToInt((float)_value / _numberBase);
                var remainder = _value % _numberBase;

                for (int i = 0; i < quotient; i++)
                {
                    var _go = CreateBody(_numberBase, _numberBase);
                    _go.transform.localPosition = new Vector3((float)i, 0, 0);
                }

                if (remainder > 0)
                {
                    var _go = CreateBody(remainder, _numberBase);
                    _go.transform.localPosition = new Vector3((float)quotient, 0, 0);
                }
            }
            base.RefreshView(_value, _numberBase);
        }

        protected GameObject CreateBody(int _value, int _numberBase)
        {
            //Molds = background + rods
            Transform body = Instantiate(this.noomFenceDotsRepresentationPrefab).transform;
            Transform rod = body.GetChild(1);
            // Each column built overwrites the background field, so it ends up pointing at the
            // last column.
            background = body.GetChild(0);

            //set color of the rods of the column
            if (_value <= _numberBase)
            {
                // The template is colored before it is copied, so every rod copy in this column
                // gets that color.
                rod.GetComponent<MeshRenderer>().material.color = this.colorsForDigits[_value].HexaToColor32();
            }

            //set color of the back of the coloumn
            var _mshR = background.GetComponent<MeshRenderer>();

            // Used when Awake had no material to clone: the first column's material is cloned and
            // then reused for all later columns.
            if (backgroundMaterial == null)
                backgroundMaterial = Instantiate(_mshR.material);

            _mshR.material = backgroundMaterial;


            //create _value times rod model
            for (int i = 0; i < _value; i++)
            {
                Transform rodCopy = Instantiate(rod);
                rodCopy.SetParent(body);
                rodCopy.localPosition = rod.localPosition + Vector3.up * i;
                rodCopy.gameObject.SetActive(true);
            }

            body.SetParent(rootRods.transform);
            body.localScale = Vector3.one;
            return body.gameObject;
        }


        


        public override void Clear()
        {
            this.RemoveListeners();
            noomFence.UseFixedColliderHeight = false;
            this.rootRods.ClearAllChild();
            base.Clear();
        }

        /// <summary>
        /// All six handlers map to two states. Starting a merge, a merger entering or starting to
        /// touch another fence fades to transparent; completing, exiting or no longer touching
        /// restores the background.
        /// </summary>
        private void HandleMergeStarts(NoomFenceMergeable targetFence, NoomFenceMergeable megedInFence)
        {
            this.MakeBackgroundTransparent();
        }

        private void HandleMergeComplete(NoomFenceMergeable targetFence)
        {
            this.MakeBackgroundSolidWhite();
        }

        private void HandleNoomFenceMergableEnter(NoomFenceMerger noomFenceMerger,
            NoomFenceMergeable noomFenceMergeable)
        {
            this.MakeBackgroundTransparent();
        }

        private void HandleNoomFenceMergableExit(NoomFenceMerger noomFenceMerger,
            NoomFenceMergeable noomFenceMergeable)
        {
            this.MakeBackgroundSolidWhite();
        }

        private void HandleStartsTouchingOtherNoomfence(NoomFence overlappingNoomfence,
            NoomFenceMergeable overlappingrNoomfenceMergeableComponent)
        {
            this.MakeBackgroundTransparent();
        }

        private void HandleStopsTouchingOtherNoomfence(NoomFence overlappingNoomfence,
            NoomFenceMergeable overlappingrNoomfenceMergeableComponent)
        {
            this.MakeBackgroundSolidWhite();
        }

        public void MakeBackgroundTransparent()
        {
            // Killing running tweens first keeps an unfinished fade from fighting the new one.
            // Fading out reaches alpha 0.15 in 0.5 s, and fading back in takes 3 s to reach 1.
            backgroundMaterial.DOKill();
            backgroundMaterial.DOFloat(0.15f, "_Alpha", 0.5f);
        }

        public void MakeBackgroundSolidWhite()
        {
            backgroundMaterial.DOKill();
            backgroundMaterial.DOFloat(1f, "_Alpha", 3f);
        }

        private void Destroy()
        {
            RemoveListeners();
        }
    }
}
