/*
 * Touchable component whose only behaviour is to log a fixed message on every frame.
 */
using UnityEngine;

// Useless, only for test

namespace VALROVIA.Basket
{
	public class BkButtonOpen : Touchable
	{
		void Update()
		{
			Debug.Log( "NOOOOOOO--------------- (ne devrait pas exister!! -> ROBIN)" );
		}
	}
}
