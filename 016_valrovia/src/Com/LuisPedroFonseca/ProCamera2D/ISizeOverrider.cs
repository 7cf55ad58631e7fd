using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to Override the Final size.
	/// </summary>
	public interface ISizeOverrider
	{
		/// <summary>
		/// Receives the original camera size and returns the overriden one.
		/// </summary>
		/// <returns>The size.</returns>
		float OverrideSize(float deltaTime, float originalSize);

		/// <summary>
		/// SOO Extensions are called by the order of this property.
		/// </summary>
		int SOOrder { get; set; }
	}
}
