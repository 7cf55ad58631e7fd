/*
 * Holds one rod's quiz data: the range min to max, the target value or expression, the gradation
 * marks and the units. Config, or Start when configAtStart is set, pushes that data to the
 * gradation and goal views. It also sets the sliceable's cut angle to 0 and its target percentage
 * from the value, then places the gradation at half the sliceable's width. During play,
 * ApplyCutGood and ApplyCutBad tell the gradation which slice half lies above and below the cut
 * and at what value. EndCut marks the rod done and resets the bad-cut counter.
 */
using TalreLin.Entities;
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using TalreLin.UnitSystem;
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceable : EntityProperty
    {
        [Header("Dependencies")]
        [SerializeField] private Sliceable sliceable;
        [SerializeField] private RodSliceableGradation gradation;
        [SerializeField] private RodSliceGoalView goal;

        [Header("Parameters")]
        [SerializeField] private int min;
        [SerializeField] private int max;
        [SerializeField] private float value;
        [SerializeField] private string valueExpression;
        [SerializeField] private List<int> gradationValues;
        [SerializeField] private bool configAtStart;
        [SerializeField] private UnitSystem.UnitSystem unitSystem;
        [SerializeField] private string valueUnit;
        [SerializeField] private string gradationUnit;

        [SerializeField] private Color color = Color.white;

        /// <summary>
        /// Counts bad cuts since the last EndCut; the slice system reads it to decide when to show
        /// the error material.
        /// </summary>
        private int cutBadCount;
        private bool cutFinished;

        public bool CutFinished { get { return cutFinished; } }

        public int CutBadCount
        {
            get
            {
                return cutBadCount;
            }
        }

        void Start()
        {
            if (configAtStart)
            {
                Config(this.value, min, max, gradationValues, valueExpression, unitSystem, valueUnit, gradationUnit);
                this.SetColor(this.color);
            }
        }

        public void Config(float value, int min, int max, List<int> gradationValues, string valueExpression, UnitSystem.UnitSystem unitSystem, string valueUnit, string gradationUnit)
        {
            this.SetUpGradation(value, min, max, gradationValues, valueExpression, unitSystem, valueUnit, gradationUnit);
            // SetUpGradation must run first because GetSliceValuePercentage reads the value, min
            // and max it stores.
            this.SetUpSliceable();
            this.UpdateGradationLayout();
        }

        private void SetUpSliceable()
        {
            this.sliceable.SetSliceAngle(0);
            this.sliceable.SetSlicePercentage(this.GetSliceValuePercentage());
        }

        private void UpdateGradationLayout()
        {
            var halfWidth = sliceable.GetWidth() * 0.5f;
            gradation.transform.SetLocalX(halfWidth);
        }

        public void SetUpGradation(float _value, int _min, int _max, List<int> _gradationValues, string _valueExpression, UnitSystem.UnitSystem _unitSystem, string _valueUnit, string _gradationUnit)
        {
            this.value = _value;
            this.valueExpression = _valueExpression;
            this.min = _min;
            this.max = _max;
            this.gradationValues = _gradationValues;
            if(_unitSystem != null)
            {
                var allUnits = _unitSystem.GetUnits();
                // When only one of the two units is set and the other belongs to the system, the
                // missing one copies it; e.g. an empty value unit with a known gradation unit
                // gives both the gradation unit. Units are stored only when a unit system is
                // given, so a null system leaves the earlier unit fields in place.
                if(string.IsNullOrEmpty(_valueUnit) && allUnits.Contains(_gradationUnit))
                {
                    _valueUnit = _gradationUnit;
                }
                else if (string.IsNullOrEmpty(_gradationUnit) && allUnits.Contains(_valueUnit))
                {
                    _gradationUnit = _valueUnit;
                }
                this.unitSystem = _unitSystem;
                this.valueUnit = _valueUnit;
                this.gradationUnit = _gradationUnit;
            }

            this.gradation.SetMax(_max);
            this.gradation.SetMin(_min);
            this.gradation.SetValues(this.gradationValues, this.unitSystem, this.gradationUnit);
            this.gradation.SetUpItems();
            this.gradation.UpdateLayout();

            // An expression takes priority over the numeric value for the goal text; the value
            // itself still sets the cut percentage.
            if (!string.IsNullOrEmpty(_valueExpression))
            {
                this.goal.Show(_valueExpression, this.unitSystem, this.valueUnit);
            }
            else
            {
                // The number is formatted in the current culture, which the goal view's fallback
                // parse accepts.
                this.goal.Show(_value.ToString(), this.unitSystem, this.valueUnit);
            }
        }

        public void SetColor(Color color)
        {
            this.color = color;
            this.sliceable.SetColor(color);
        }

        public void ApplyCutBad(float value)
        {
            cutBadCount++;
            // A value below the target puts the overlapping slice above the cut, otherwise the
            // non-overlapping one; the other slice becomes the one below.
            var above = value < this.value ? this.sliceable.OverlappingSlice : sliceable.NotOverlappingSlice;
            var below = above == this.sliceable.OverlappingSlice ? this.sliceable.NotOverlappingSlice : this.sliceable.OverlappingSlice;
            this.gradation.SetTargetReferences(above, value, below);
        }

        public void ApplyCutGood(float localY)
        {
            // Both slice centres are taken in the sliceable's local space so they compare directly
            // with the local cut height.
            var overlappingCenter = this.sliceable.transform.InverseTransformPoint(this.sliceable.OverlappingSlice.GetComponent<Renderer>().bounds.center).y;
            var notOverlappingCenter = this.sliceable.transform.InverseTransformPoint(sliceable.NotOverlappingSlice.GetComponent<Renderer>().bounds.center).y;
            // The overlapping slice counts as above when its centre is at or above the cut.
            var above = overlappingCenter >= localY ? this.sliceable.OverlappingSlice : sliceable.NotOverlappingSlice;
            var below = above == this.sliceable.OverlappingSlice ? this.sliceable.NotOverlappingSlice : this.sliceable.OverlappingSlice;
            this.gradation.SetTargetReferences(above, GetValueFromLocalY(localY), below);
        }

        public void EndCut()
        {
            this.cutFinished = true;
            cutBadCount = 0;
        }

        public void HideOverlayInformation(bool hideGoal = true)
        {
            gradation.gameObject.SetActive(false);
            if (hideGoal)
            {
                goal.gameObject.SetActive(false);
            }
        }

        public float GetSliceValuePercentage()
        {
            // E.g. value 3 in the range 0 to 10 gives 0.3.
            return (float)(value - this.min) / (this.max - this.min);
        }

        /// <summary>
        /// Maps local y from the rod centre to a value. Example: height 4 at scale 1 and y 0 gives
        /// min + 0.5 * (max - min).
        /// </summary>
        public float GetValueFromLocalY(float y)
        {
            // Height is scaled by the world x scale. E.g. height 4 at scale 0.5 gives 2, so y 0.5
            // shifts to 1.5, ratio 0.75, and the range 0 to 10 gives 7.5. Nothing clamps the
            // result, so heights past the rod's ends give values outside the range.
            var scaledRodHeight = sliceable.GetHeight() * this.transform.lossyScale.x;
            var shiftedY = y + scaledRodHeight * 0.5f;
            var scaleY = shiftedY / scaledRodHeight;
            return min + (max - min) * scaleY;
        }
    }
}
