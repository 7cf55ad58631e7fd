/*
 * Writes outlineWidth into its renderer material's _OutlineWidth property on the first LateUpdate,
 * then destroys itself so it runs once.
 */
using UnityEngine;

namespace TalreLin.School.Utilities
{
	public class OutlineWidthDisabler : MonoBehaviour
	{
		public float outlineWidth;

		void LateUpdate()
		{
			GetComponent<Renderer>().material.SetFloat("_OutlineWidth", outlineWidth);
			Destroy(this);
		}
	}
}
