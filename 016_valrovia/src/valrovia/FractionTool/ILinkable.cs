using UnityEngine;

namespace VALROVIA.FractionTool
{
	/// <summary>
	/// Represents an object that can be linked
	/// </summary>
	public interface ILinkable
	{
		/// <summary>
		/// Returns a Vector3 point used for linking.
		/// </summary>
		Vector3 GetLinkablePos();
	}
}
