/*
 * Type manager for Font entries that names LocalizationFontBundle as the bundle type it handles.
 */
using System;
using Zenject;

namespace VALROVIA.Glocalization
{
	public class LocalizationFontManager : LocalizationTypeManager<UnityEngine.Font>
	{
		public override Type LocalizationBundleType => typeof(LocalizationFontBundle);
	}
}
