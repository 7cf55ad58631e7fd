using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to override the final position of the camera.
	/// </summary>
	public interface IPositionOverrider
	{
		/// <summary>
		/// Receives the original camera position and returns the overriden one.
		/// </summary>
		/// <returns>The position.</returns>
		Vector3 OverridePosition(float deltaTime, Vector3 originalPosition);

		/// <summary>
		/// POO Extensions are called by the order of this property.
		/// </summary>
		int POOrder { get; set; }
	}
}
