/*
 * Adds a button that passes the card's value, truncated to an int, to NbrSoundMgr.PlayNumber.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Card.View.Thumbnails
{
	public class CardAudioThumbnail : CardThumbnailView
	{
		[SerializeField]
		private Button playButton;

		protected override void Refresh()
		{
			base.Refresh();
			// Removing first keeps one listener however often Refresh runs.
			playButton.onClick.RemoveListener(OnPlayButtonClick);
			playButton.onClick.AddListener(OnPlayButtonClick);
		}

		private void OnPlayButtonClick()
		{
			NbrSoundMgr.PlayNumber((int)contentValue);
		}

	}
}
