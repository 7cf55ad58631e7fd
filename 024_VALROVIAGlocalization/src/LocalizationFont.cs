/*
 * Serializable key and Font pair with no constructor; the font can be set only through its
 * serialized private field.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[System.Serializable]
	public class LocalizationFont : Localization<Font>
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		[SerializeField]
		private Font resource;

		public override Font Resource => resource;
		#endregion
	}
}
