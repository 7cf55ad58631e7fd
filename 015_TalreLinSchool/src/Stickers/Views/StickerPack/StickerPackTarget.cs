/*
 * Marks a scene object as a destination for the glimpse animation, registered with
 * StickerPackAnimationManager while enabled; injection is optional, so without a bound manager it
 * does nothing.
 */
using Zenject;
using UnityEngine;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	public class StickerPackTarget : MonoBehaviour
	{
		[Inject(Optional = true)]
		private StickerPackAnimationManager stickerPackManager;

		[SerializeField]
		private int priority;
		public int Priority => priority;


		private void OnEnable()
		{
			if (stickerPackManager == null)
			{
				return;
			}

			stickerPackManager.AddTarget(this);
		}


		private void OnDisable()
		{
			if (stickerPackManager == null)
			{
				return;
			}

			stickerPackManager.RemoveTarget(this);
		}
	}
}
