using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValue
{
	/**
	 * Set the value in the unit UI.
	 * 
	 * The value's position depends on the RectTransform's pivot.
	 */
	[RequireComponent (typeof (RectTransform))]
	public class PlaceValueUIPower : MonoBehaviour
	{
		[SerializeField] private Text value;
		[SerializeField] private Text unit;

	    /// <summary>
	    /// Shows the numeric label, such as the cube count.
	    /// </summary>
	    public void SetValue(string _value)
	    {
		    value.text = _value;
	    }

		public void SetUnit(string _unit)
	    {
		    unit.text = _unit;
	    }
    }
}
