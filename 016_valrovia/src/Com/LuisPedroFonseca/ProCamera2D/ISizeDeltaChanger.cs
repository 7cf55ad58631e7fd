using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to be able to change the size delta.
	/// </summary>
	public interface ISizeDeltaChanger
	{
		/// <summary>
		/// Receives the original size delta and returns an adjusted one.
		/// </summary>
		/// <returns>The size delta.</returns>
		float AdjustSize(float deltaTime, float originalDelta);

		/// <summary>
		/// SDC Extensions are called by the order of this property.
		/// </summary>
		int SDCOrder { get; set; }
	}
}
