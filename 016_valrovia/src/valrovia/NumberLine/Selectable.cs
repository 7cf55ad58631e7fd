/*
 * Base MonoBehaviour that keeps a serialized selected flag for ISelectable; subclasses override
 * Select and UnSelect and call the base method to keep the flag up to date.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public abstract class Selectable : MonoBehaviour, ISelectable
	{
		[SerializeField] private bool selected;
		public bool Selected { get { return selected; } }

		public virtual void Select() { selected = true; }
		public virtual void UnSelect() { selected = false; }
	}
}
