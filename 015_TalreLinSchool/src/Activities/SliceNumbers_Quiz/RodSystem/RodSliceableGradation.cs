/*
 * Draws value marks beside a rod. SetUpItems destroys any existing marks and creates one for each
 * integer from min to max that appears in values. UpdateLayout, run at Start and every LateUpdate,
 * places each mark at a height proportional to its value within the layout sprite's height. Once
 * SetTargetReferences supplies above and below transforms, marks below the reference value follow
 * the below transform and the rest follow above, so the marks split with the cut rod halves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceableGradation : MonoBehaviour
    {
        [Header("Dependencies")]
        [Inject] private IInstantiator instantiator;
        [SerializeField] private RodSliceableGradationItem rodSliceableGradationItemPrefab;
        [SerializeField] private SpriteRenderer layoutProvider;

        [Header("Parameters")]
        [SerializeField] private int min;
        [SerializeField] private int max;
        [SerializeField] private List<int> values;
        [SerializeField] private UnitSystem.UnitSystem unitSystem;
        [SerializeField] private string unit;
        [SerializeField] private bool showArrowWithoutText;

        /// <summary>
        /// Owned here: SetUpItems destroys and rebuilds them, so references to old items held
        /// elsewhere go stale.
        /// </summary>
        private List<RodSliceableGradationItem> items = new List<RodSliceableGradationItem>();

        /// <summary>
        /// Marks follow the slices only once both are set; while either is null they use the plain
        /// layout.
        /// </summary>
        private Transform above;
        private Transform below;

        private float referenceValue;

        void Start()
        {
            SetUpItems();
            UpdateLayout();
        }

        private void LateUpdate()
        {
            UpdateLayout();
        }

        public void SetMin(int min)
        {
            this.min = min;
        }

        public void SetMax(int max)
        {
            this.max = max;
        }

        public void SetValues(List<int> values, UnitSystem.UnitSystem unitSystem, string unit)
        {
            this.values = values;
            this.unit = unit;
            this.unitSystem = unitSystem;
        }

        public void SetUpItems()
        {
            items.ForEach(i =>
            {
                Destroy(i.gameObject);
            });

            items.Clear();

            // Values outside min to max get no mark, and a value listed twice still gives one
            // mark.
            for (var i = min; i <= max; i++)
            {
                if (this.values.Contains(i))
                {
                    var item = instantiator.InstantiatePrefabForComponent<RodSliceableGradationItem>(rodSliceableGradationItemPrefab);
                    item.transform.parent = this.transform;
                    item.transform.localScale = Vector3.one;
                    item.transform.position = Vector3.zero;
                    var hasValue = values.Contains(i);
                    item.SetValue(i, this.unitSystem, this.unit);
                    item.SetDisplayText(hasValue);
                    item.SetDisplayArrow(hasValue || showArrowWithoutText);
                    this.items.Add(item);
                }
            }

            this.items.OrderBy(i => i.GetValue());
        }

        public void UpdateLayout()
        {
            // Extents are half-sizes in the sprite's own units, so doubling gives the full height
            // and width, without the renderer's scale.
            var height = layoutProvider.sprite.bounds.extents.y * 2;
            var width = layoutProvider.sprite.bounds.extents.x * 2;
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                float targetX = 0;

                // E.g. min 0, max 10, height 4: value 5 gives 0.5*4 - 2 = 0 (centre) and value 10
                // gives 2 (top edge).
                float targetY = (item.GetValue() - min) / (float)(max - min) * height - height * .5f;

                if (below && above)
                {
                    // A mark equal to the reference value goes with above.
                    var target = item.GetValue() < referenceValue ? below : above;
                    // Offsets are taken in this object's local space, and x is pushed out by half
                    // the sprite width from the target's position.
                    targetX = width * .5f + this.transform.InverseTransformPoint(target.position).x;
                    targetY = (item.GetValue() - min) / (float)(max - min) * height - height * .5f + this.transform.InverseTransformPoint(target.position).y;
                }

                // Positions are written only when they differ, so unchanged marks are not touched
                // every frame.
                if (item.transform.localPosition.x != targetX || item.transform.localPosition.y != targetY)
                {
                    item.transform.SetLocalX(targetX);
                    item.transform.SetLocalY(targetY);
                }
            }
        }

        public void SetColor(Color color)
        {
            foreach (var i in items)
            {
                i.SetColor(color);
            }
        }

        public void SetTargetReferences(Transform above, float referenceValue, Transform below)
        {
            this.above = above;
            this.below = below;
            this.referenceValue = referenceValue;
        }
    }
}
