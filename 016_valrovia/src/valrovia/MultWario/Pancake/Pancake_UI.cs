/*
 * Drives the pancake game's HUD: rating bars, a clock dial, balance counters, a table photo, the
 * reminder animator and the completion screen. Init clears the clock and bars and stops running
 * coroutines. SetRatingBar fills the bars in 100-point steps. GameCompete reads how many bars are
 * full to light the matching stars and starts an endless text colour cycle.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.Pancake
{
	public class Pancake_UI : MonoBehaviour
	{
		[SerializeField] private Image[] RatingBars;
		/// <summary>
		/// The bar now being filled, starting at the first one.
		/// </summary>
		[HideInInspector] public GameObject currentRatingBar;

		[SerializeField] private Animator animator_Remind;
		[SerializeField] private GameObject p_GameComplete;

		[SerializeField] private Text text_kitchenBalance;
		[SerializeField] private Text text_counterBalance;

		[SerializeField] private Image clockFillImage;
		[SerializeField] private Transform clockPointer;

		[SerializeField] private Image tablePhotoContent;
		[SerializeField] private Sprite[] tablePhotos;

		private void Awake()
		{
			currentRatingBar = RatingBars[0].gameObject;
		}

		public void Init()
		{
			// Also ends any ChangeTextColor loop left running by GameCompete.
			StopAllCoroutines();
			PlayRemindAnimation("idle");

			clockFillImage.fillAmount = 0;
			clockPointer.eulerAngles = Vector3.zero;
			foreach(var sub in RatingBars)
			{
				sub.fillAmount = 0;
			}
		}

		public void SetTablePhoto(int table)
		{
			// Table numbers start at 1, so table equal to the photo count shows the last photo.
			if(table > tablePhotos.Length || tablePhotoContent == null) return;

			var sprite = tablePhotos[table - 1];
			if(sprite != null)
			{
				tablePhotoContent.sprite = sprite;
				tablePhotoContent.color = Color.white;
			}
			else
			{
				// With no photo for the table, the current sprite stays and gets a pinkish tint.
				tablePhotoContent.color = new Color(1, 0.9f, 0.9f);
			}
		}

		public void SetKitchenBalanceValue(int count)
		{
			// Below one, the counter fades to half alpha.
			if(count < 1)
			{
				text_kitchenBalance.color = new Color(1, 0.9f, 0, 0.5f);
			}
			else
			{
				text_kitchenBalance.color = new Color(1, 0.9f, 0, 1);
			}

			// NewAssets
			text_kitchenBalance.text = $"{count} *";
		}

		public void SetCounterBalanceValue(int count)
		{
			if(count < 1)
			{
				text_counterBalance.color = new Color(0, 1, 0, 0.5f);
			}
			else
			{
				text_counterBalance.color = new Color(0, 1, 0, 1);
			}

			// NewAssets
			text_counterBalance.text = $"{count} *";

		}

		public void SetClockValue(float value)
		{
			clockFillImage.fillAmount = value;
			// The pointer turns with the fill; 0.25 gives 25% fill and 90°.
			clockPointer.eulerAngles = new Vector3(0, 0, 360 * value);
		}

		public void PlayRemindAnimation(string trigger)
		{
			animator_Remind.SetTrigger(trigger);
		}

		public void SetRatingBar(int score)
		{
			// Each bar holds 100 points; e.g. 250 gives steps 2 and a 0.5 fill on the third bar.
			int steps = (int)((float)score / 100);

			// バーの最大数より大きい場合はその1つ前の値をcurrentにしてSCをdefault、steps以降の値はバーに割り当てない
			if(steps < RatingBars.Length)
			{
				// 前のフォーカス対象のバーが100%表示出来てなかったらフォーカスを切り替えずに前のバーを保持する
				// ストック時にgotoで一気に複数段飛ばすと前のバーに表示されないバグを回避
				if(steps > 0 && RatingBars[steps - 1].fillAmount < 1f)
				{
					// When the previous bar isn't full yet, all earlier bars are filled to 1 and
					// the current bar gets no partial fill this call.
					for(var i = 0; i < steps; i++) RatingBars[i].fillAmount = 1;
				}
				else
				{
					RatingBars[steps].fillAmount = (score / 100f) - steps;
				}

				if(currentRatingBar != RatingBars[steps].gameObject)
				{
					currentRatingBar = RatingBars[steps].gameObject;
				}
			}
			else
			{
				// Scores past the last bar fill every bar to 1.
				for(var i = 0; i < RatingBars.Length; i++) RatingBars[i].fillAmount = 1;
			}
		}

		public void ResetRatingBars()
		{
			foreach (var sub in RatingBars)
			{
				sub.fillAmount = 0;
			}
		}

		public void GameCompete()
		{
			PlayRemindAnimation("complete");
			StartCoroutine(ChangeTextColor());

			// Stars lit = number of completely full bars.
			var maxFillRatingNum = 0;
			foreach (var sub in RatingBars)
			{
				if(sub.fillAmount >= 1f) maxFillRatingNum++;
			}

			// Only fully opaque images count as stars; these are greyed, then the first
			// maxFillRatingNum are whitened.
			var stars = p_GameComplete.GetComponentsInChildren<Image>()
				//* 非表示のもの(aAlpha0)は除外
				.Where(s => s.color.a == 1f).ToArray();

			// 灰色に塗る
			foreach (var sub in stars)
			{
				sub.color = new Color(0.2f, 0.2f, 0.2f);
			}

			for (var i = 0; i < maxFillRatingNum; i++)
			{
				stars[i].color = Color.white;
			}
		}

		IEnumerator ChangeTextColor()
		{
			while (true)
			{
				yield return new WaitForSeconds(0.2f);
				// Every 0.2 s the completion text gets a random hue and saturation at full
				// brightness, until coroutines are stopped.
				p_GameComplete.GetComponentInChildren<Text>().color = Random.ColorHSV(0f, 1f, 0f, 1f, 1f, 1f);
			}
		}
	}
}
