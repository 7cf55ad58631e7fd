using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to be able to change the position delta.
	/// </summary>
	public interface IPositionDeltaChanger
	{
		/// <summary>
		/// Receives the original delta and returns an adjusted one.
		/// </summary>
		/// <returns>The position delta.</returns>
		Vector3 AdjustDelta(float deltaTime, Vector3 originalDelta);

		/// <summary>
		/// PDC Extensions are called by the order of this property.
		/// </summary>
		int PDCOrder { get; set; }
	}
}
