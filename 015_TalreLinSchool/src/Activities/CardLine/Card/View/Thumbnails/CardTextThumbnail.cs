/*
 * Shows the card's text in a Text each time the thumbnail refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Card.View.Thumbnails
{
	public class CardTextThumbnail : CardThumbnailView
	{
		[SerializeField]
		private Text text;

		protected override void Refresh()
		{
			base.Refresh();
			text.text = contentText;
		}
	}
}
