/*
 * Shows a card's value as words: Mathf.RoundToInt rounds it to the nearest integer, and
 * Humanizer's ToWords spells it out.
 */
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.Card.View;
using TalreLin.School.Utilities;
using Humanizer;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Numbers  {
	public class NumberWordCardThumbnail : CardThumbnailView {
		[SerializeField]
		private Text text;

		protected override void Refresh()
		{
			text.text = NumberToWordsExtension.ToWords(Mathf.RoundToInt(contentValue), null);
		}
	}
}
