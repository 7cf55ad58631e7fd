using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// An extension can implement this interface to move after the camera movement.
	/// </summary>
	public interface IPostMover
	{
		/// <summary>
		/// This runs after the camera has moved, with the same deltaTime as that frame's update.
		/// </summary>
		void PostMove(float deltaTime);

		/// <summary>
		/// PM Extensions are called by the order of this property.
		/// </summary>
		int PMOrder { get; set; }
	}
}
