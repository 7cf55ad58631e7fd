/*
 * Plays a one-off "glimpse" of sticker packs that have just become ready to collect. Check asks
 * StickerPackManager for packs at a threshold and keeps those neither glimpsed nor recollected. If
 * any remain, it starts a delayed coroutine that marks them glimpsed and plays the Animator
 * trigger, particles and sound. The coroutine then moves the pack visual by hand toward the
 * highest-priority registered StickerPackTarget while shrinking it, and finally hides it.
 * StickerPackTarget components register and unregister themselves through AddTarget and
 * RemoveTarget.
 */
using TalreLin.School.Stickers.Packs;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zenject;
using System.Linq;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	using Sticker = TalreLin.School.Stickers.Sticker;

	public class StickerPackAnimationManager : MonoBehaviour
	{
		[Inject]
		private StickerPackManager stickerPackManager;

		[SerializeField]
		private Animator stickerPackGlimpseAnimator;
		
		/// <summary>
		/// Parent of the animator's object, holding the whole pack visual; it stays hidden except
		/// while a glimpse plays.
		/// </summary>
		private GameObject strikerPackObject;
		
		private List<StickerPackTarget> packTargets = new List<StickerPackTarget>();

		[SerializeField]
		private ParticleSystem fxStrikerPack;
		
		[SerializeField]
		private AudioClip stickerPackGlimpseAudioClip;

		[SerializeField]
		private float stickerPackGlimpseDelay = 1.7f;
		
		/// <summary>
		/// Destination used when no target is registered; AddTarget overwrites it with the position
		/// of the most recently added target.
		/// </summary>
		[SerializeField]
		private Vector3 fallbackTarget;


		void Awake()
		{
			strikerPackObject = stickerPackGlimpseAnimator.transform.parent.gameObject;

			strikerPackObject.SetActive(false);
		}


		public void Check(int threshold, IEnumerable<Sticker> exclusions = null)
		{
			// The Where filter is lazy, so it runs again when the coroutine enumerates the packs
			// after the delay.
			IEnumerable<Packs.StickerPack> glimpses =stickerPackManager.ObtainStickerPacksToRecollect(threshold, exclusions).Where(pack => !pack.GetGlimpsed() && !pack.GetRecollected());

			if (glimpses.Count() > 0)
			{
				LaunchStickerPackGlimpse(glimpses, stickerPackGlimpseDelay);
			}
		}


		private void LaunchStickerPackGlimpse(IEnumerable<Packs.StickerPack> glimpses, float delay = 0.5f)
		{
			StartCoroutine(LaunchStickerPackGlimpseAnimation(glimpses, delay));
		}


		private IEnumerator LaunchStickerPackGlimpseAnimation(IEnumerable<Packs.StickerPack> glimpses, float delay)
		{
			yield return new WaitForSeconds(delay);

			// Prepare animation
			stickerPackGlimpseAnimator.enabled = true;

			foreach (var pack in glimpses)
			{
				pack.SetGlimpsed(true, true);
			}

			// Animate
			strikerPackObject.SetActive(true);

			stickerPackGlimpseAnimator.SetTrigger("Glimpse");

			fxStrikerPack.Play();

			yield return new WaitForSeconds(0.1f);

			if (stickerPackGlimpseAudioClip) SoundMgr.PlaySoundOnCam(stickerPackGlimpseAudioClip, 0.4f, false);

			yield return new WaitForSeconds(1.2f);

			// Turned off so the Animator stops driving the transform while the loop below moves
			// and scales it.
			stickerPackGlimpseAnimator.enabled = false;

			Transform target = GetFirstPriorityTarget();

			while (true)
			{
				Transform strikerPack = stickerPackGlimpseAnimator.transform;
				// Both calls go through Vector2, so z of position and scale becomes 0. Scale
				// shrinks by 170 units per second: at 60 fps one step is about 2.8, so from a
				// scale of 1 it reaches zero on the first frame.
				strikerPack.position = Vector2.MoveTowards(strikerPack.position, target != null ? target.position : fallbackTarget, 35 * Time.deltaTime);
				strikerPack.localScale = Vector2.MoveTowards(strikerPack.localScale, Vector2.zero, 170 * Time.deltaTime);

				if (strikerPack.localScale.x < 0.05f)
				{
					fxStrikerPack.Stop();

					yield return new WaitForSeconds(1.0f);

					strikerPackObject.SetActive(false);

					yield break;
				}

				yield return null;
			}
		}


		internal void AddTarget(StickerPackTarget target)
		{
			packTargets.Add(target);
			fallbackTarget = target.transform.position;
		}


		internal void RemoveTarget(StickerPackTarget target)
		{
			if (packTargets.Contains(target))
			{
				packTargets.Remove(target);
			}
		}


		private Transform GetFirstPriorityTarget()
		{
			if (packTargets.Count < 1)
			{
				return null;
			}

			var firstTarget = packTargets[0];

			// Ties and non-positive priorities keep the earlier entry: priorities 0, 3, 3 pick the
			// second target, and all 0 picks the first.
			int biggestPriority = 0;

			foreach (var target in packTargets)
			{
				if (target.Priority > biggestPriority)
				{
					firstTarget = target;
					biggestPriority = target.Priority;
				}
			}

			return firstTarget.transform;
		}
	}
}
