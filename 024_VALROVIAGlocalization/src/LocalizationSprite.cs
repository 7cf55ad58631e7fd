/*
 * Serializable key and Sprite pair with no constructor; the sprite can be set only through its
 * serialized private field, which Resource returns.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[System.Serializable]
	public class LocalizationSprite : Localization<Sprite>
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		[SerializeField]
		private Sprite resource;

		public override Sprite Resource => resource;
		#endregion
	}
}
