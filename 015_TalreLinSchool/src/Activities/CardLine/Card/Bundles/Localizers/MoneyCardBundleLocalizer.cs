/*
 * Swaps a money bundle for the variant matching the current culture's currency by keeping the name
 * up to its last underscore and appending a currency tag.
 */
using System.Globalization;
using TalreLin.School.Activities.CardLine.Card.Model;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Localizers  {
	public class MoneyCardBundleLocalizer : ICardBundleLocalizer {
		[Inject]
		private LocaleManager localeManager;

		public bool Localize(ref CardBundle bundle)
		{
			var cultureInfo = localeManager.CurrentLocaleUI.CultureInfo;
			// The 'money' check ignores case, and unlike CardBundleLocalizer, a name that already
			// ends with the tag is still reloaded.
			if (bundle.name.ToLower().Contains("money") && bundle.name.Contains("_"))
			{
				var path = bundle.name.Substring(0, bundle.name.LastIndexOf("_") + 1);
				var tag = cultureInfo.NumberFormat.CurrencySymbol;
				// Any culture with the same currency symbol as fr-FR gets the tag 'euro', so de-DE
				// turns 'money_x' into 'money_euro', while en-US gives 'money_$'.
				if (CultureInfo.GetCultureInfo("fr-FR").NumberFormat.CurrencySymbol == cultureInfo.NumberFormat.CurrencySymbol)
				{
					tag = "euro";
				}
				CardBundle newBundle = Resources.Load<CardBundle>(path + tag);
				if (!newBundle)
				{
					throw new System.InvalidOperationException($"Impossible to localize card bundle {bundle.name} to {cultureInfo.Name}");
				}
				bundle = newBundle;
				return true;
			}
			return false;
		}
	}
}
