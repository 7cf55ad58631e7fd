/*
 * A belt piece with one number: setting it recolors the belt sprite by the value rounded to an int
 * and writes the value into the text label, and Hide toggles the view and its collider together so
 * a hidden belt can't be touched.
 */
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    public class SushiBeltMultiplicator : ValuableBase
    {
        [SerializeField]
        private GameObject viewContainer;

        [SerializeField] private BoxCollider boxCollider;

        [SerializeField] private SpriteRenderer belt;

        [SerializeField] private TextMesh textValue;

        public override  void SetValue(float _value, float _valueMax = 1000)
        {
            base.SetValue(_value, _valueMax);
            belt.color = NoomColorUtililty.GetNoomColor(Mathf.RoundToInt(_value));
            textValue.text = _value.ToString();
        }

        public void Hide(bool _hide)
        {
            viewContainer.SetActive(!_hide);
            boxCollider.enabled = !_hide;
        }
    }
}
