/*
 * Mergeable counterpart of a belt: its multiplier mirrors the belt's value, its multiplicand is
 * kept at 1 and its orientation is fixed at NONE. Dropped onto a sushi whose multiplicand is 1, it
 * hides the belt, animates that sushi's multiplicand to the belt value and destroys itself. When
 * placed on a spot it turns itself and its label to match the host sushi's orientation.
 */
using System.Collections;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors;
using UnityEngine;
using TalreLin.School.Utilities;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    public class SushiBeltMergeable : SushiMergeableBase
    {
        [SerializeField]
        private SushiBeltMultiplicator belt = null;

        [SerializeField]
        private TextMesh valueDisplayer;

        public override SushiMergeableOrientation Orientation => SushiMergeableOrientation.NONE;

        public override void SetOrientation(SushiMergeableOrientation _orientation)
        {
            mergeableOrientation = SushiMergeableOrientation.NONE;
        }

        private void Awake()
        {
            belt.m_OnValueChange += OnValueChanged;
            // Starts from the belt's current value, so the mergeable and the belt agree before any
            // change arrives.
            SetValues(belt.IntValue, 1);
        }

        private void OnDestroy()
        {
            belt.m_OnValueChange -= OnValueChanged;
        }

        private void OnValueChanged(int _value)
        {
            m_Multiplier = _value;
            m_Multiplicand = 1;
        }

        public override IEnumerator Merge(SushiMergeableBase _mergeable, MergerOrientation _mergerOrientation)
        {
            if (_mergeable.Multiplicand != 1)
                yield break;

            belt.Hide(true);
            float animateTime = 0.1f;
            // Example: a belt value of 4 merged into a 3 by 1 sushi animates it to 3 by 4 over 0.1
            // seconds.
            int newValue = belt.IntValue;
            (_mergeable as SushiMergeable).AnimateMultiplicand(newValue, animateTime);

            Destroy(gameObject);
        }

        public override void SetValues(int _multiplier, int _multiplicand)
        {
            base.SetValues(_multiplier, _multiplicand);

            // Detaches the handler while pushing the value into the belt, so the belt's change
            // notification doesn't feed back into this component mid-update.
            belt.m_OnValueChange -= OnValueChanged;
            belt.SetValue(_multiplier, 1000f);
            belt.m_OnValueChange += OnValueChanged;
        }

        public override void SetCurrentSpot(GameObject _currentSpot)
        {
            base.SetCurrentSpot( _currentSpot);
            if(_currentSpot)
            {
                Sushi sushi = _currentSpot.GetComponentInParent<Sushi>();
                if(sushi)
                {
                    if(sushi.IsVertical)
                    {
                        transform.localRotation = Quaternion.identity;
                        valueDisplayer.transform.localRotation = Quaternion.identity;
                        valueDisplayer.anchor = TextAnchor.LowerCenter;
                        valueDisplayer.transform.localPosition = new Vector3(0, 0.3f, 0);
                    }
                    else
                    {
                        // Horizontal host: the piece turns 90 degrees and the label turns back by
                        // -90 so it stays upright, anchored on its right side.
                        transform.localEulerAngles = new Vector3(0, 0, 90);
                        valueDisplayer.transform.localEulerAngles = new Vector3(0, 0, -90);
                        valueDisplayer.anchor = TextAnchor.MiddleRight;
                        valueDisplayer.transform.localPosition = new Vector3(0, 0.7f, 0);
                    }
                }
            }
        }
    }
}
