using System;
using Zenject;

namespace VALROVIA.Glocalization
{
	public class LocalizationSpriteManager : LocalizationTypeManager<UnityEngine.Sprite>
	{
		/// <summary>
		/// Links the sprite manager to its bundle asset type.
		/// </summary>
		public override Type LocalizationBundleType => typeof(LocalizationSpriteBundle);
	}
}
