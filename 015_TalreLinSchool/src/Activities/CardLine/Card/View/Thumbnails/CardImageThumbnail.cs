/*
 * Shows the card's sprite in an Image each time the thumbnail refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Card.View.Thumbnails
{
	public class CardImageThumbnail : CardThumbnailView
	{
		[SerializeField]
		private Image image;

		protected override void Refresh()
		{
			base.Refresh();
			image.sprite = contentSprite;
		}
	}
}
