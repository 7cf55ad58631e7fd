/*
 * Swaps a bundle for its culture-specific variant by replacing the part of its name after the last
 * underscore with the current UI culture name.
 */
using System.Globalization;
using TalreLin.School.Activities.CardLine.Card.Model;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Localizers  {
	public class CardBundleLocalizer : ICardBundleLocalizer {
		[Inject]
		private LocaleManager localeManager;
		
		public bool Localize(ref CardBundle bundle)
		{
			var cultureInfo = localeManager.CurrentLocaleUI.CultureInfo;
			// A name with no underscore, or one that already holds the culture name, is left alone
			// and false is returned; e.g. 'shapes_en-US' under fr-FR loads 'shapes_fr-FR'.
			if (bundle.name.Contains("_") && !bundle.name.Contains(cultureInfo.Name))
			{
				var path = bundle.name.Substring(0, bundle.name.LastIndexOf("_") + 1);
				CardBundle newBundle = Resources.Load<CardBundle>(path + cultureInfo.Name);
				if (!newBundle)
				{
					// CardManager catches this and moves on to the next localizer.
					throw new System.InvalidOperationException($"Impossible to localize card bundle {bundle.name} to {cultureInfo.Name}");
				}
				bundle = newBundle;
				return true;
			}
			return false;
		}
	}
}
