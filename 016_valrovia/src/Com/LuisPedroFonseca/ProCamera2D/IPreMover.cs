using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to move before the camera movement.
	/// </summary>
	public interface IPreMover
	{
		/// <summary>
		/// This runs before the camera moves, with the same deltaTime as that frame's update.
		/// </summary>
		void PreMove(float deltaTime);

		/// <summary>
		/// PrM Extensions are called by the order of this property.
		/// </summary>
		int PrMOrder { get; set; }
	}
}
