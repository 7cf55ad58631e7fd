/*
 * Runs the sticker pack opening sequence. PushPacks queues packs without duplicates, and
 * LaunchStickerPacks then shows the StickerPackViewer and locks the desktop. For each queued pack
 * it instantiates a view, plays its arrival and waits for the player to slice it: bad slices
 * animate and the wait goes on, while a good slice explodes the pack into sticker views and marks
 * it recollected. Once the queue is emptied, the collected stickers animate onto the current
 * desktop, onFinish runs, the viewer fades out and the desktop is unlocked. Two maps link the
 * EntityModel's views to their sliceables and to their packs.
 */
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zenject;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Stickers.Views.Sticker;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	using Sticker = TalreLin.School.Stickers.Sticker;

	public class StickerPackViewSystem : EntitySystem
	{
		[Header("Dependencies")]
		
		[Inject]
		private IInstantiator instantiator;

		[Inject]
		private StickerPackManager stickerPackManager;
		
		[SerializeField]
		private SliceSystem sliceSystem;

		[Enject(required: true)]
		private EntityModel<StickerPackView> stickerPackViews;

		[SerializeField]
		private StickerViewManager stickerViewManager;

		[SerializeField]
		private StickerPackViewer stickerPackViewer;

		[SerializeField]
		private StickerPackView stickerPackViewPrefab;


		[SerializeField]
		private List<string> excludeTags = new List<string>() { "Chest"};

		// Audio
		[SerializeField]
		private AudioClip stickerPackArrivalAudio;

		[SerializeField]
		private AudioClip stickerPackToDesktopAudio;
		
		[SerializeField]
		private AudioClip stickerPackToDesktopEndAudio;

		[SerializeField]
		private AudioClip stickerPackExplosionAudio;

		[SerializeField]
		private AudioClip stickerPackGlimpseAudioClip;


		[Header("Parameters")]
		
		[SerializeField]
		private float stickerPackExplosionDelay = 1.0f;
		
		[SerializeField]
		[Range(0, 100)]
		private float stickerPackExplosionForce = 20;
		
		[SerializeField]
		private Vector2 stickerPackExplosionSpawnVariance = new Vector2(5.0f, 4.0f);
		
		[SerializeField]
		private float stickerPackQueueLaunchDelay = 1.2f;

		/// <summary>
		/// Filled by the EntityModel's added and removed events, not by CreateStickerPackView; the
		/// slice loop uses it to tell pack sliceables from any other sliceable.
		/// </summary>
		private Dictionary<Sliceable, StickerPackView> sliceableStickerPackMap = new Dictionary<Sliceable, StickerPackView>();
		/// <summary>
		/// Filled when a view is created and cleared when its entity is removed; AnimateGoodSlice
		/// reads it to find which pack to open.
		/// </summary>
		private Dictionary<StickerPackView, Packs.StickerPack> stickerPackViewMap = new Dictionary<StickerPackView, Packs.StickerPack>();

		/// <summary>
		/// Every sticker view created by explosions in the current run; it is cleared at the start
		/// of each run and moved to the desktop at the end.
		/// </summary>
		private List<StickerView> recollectedStickers = new List<StickerView>();
		private List<Packs.StickerPack> recollectedStickerPackQueue = new List<Packs.StickerPack>();


		public override void Start()
		{
			base.Start();

			stickerPackViews.OnEntityAdded += OnStickerPackAdded;
			stickerPackViews.OnEntityRemoved += OnStickerPackRemoved;

		}


		public override void OnDestroy()
		{
			stickerPackViews.OnEntityAdded -= OnStickerPackAdded;
			stickerPackViews.OnEntityRemoved -= OnStickerPackRemoved;

			base.OnDestroy();
		}


		/// <summary>
		/// Contains keeps each pack at most once. Calling this while StickerPackSlicingRoutine
		/// iterates the queue would change the list under its foreach, which throws.
		/// </summary>
		public void PushPacks(IEnumerable<Packs.StickerPack> stickerPacks)
		{
			foreach (var pack in stickerPacks)
			{
				if (!recollectedStickerPackQueue.Contains(pack))
				{
					recollectedStickerPackQueue.Add(pack);
				}
			}
		}


		public int GetRecollectionQueueCount()
		{
			return recollectedStickerPackQueue.Count;
		}


		public void LaunchStickerPacks(System.Action onFinish = null)
		{
			StartCoroutine(StickerPackSlicingRoutine(onFinish));
		}


		private IEnumerator StickerPackSlicingRoutine(System.Action onFinish = null)
		{
			stickerPackViewer.SetVisible(true, false);

			// Set desktop sticker buttons non-interactable
			stickerViewManager.MultiDesktop.SetInteractable(false);

			recollectedStickers.Clear();

			yield return new WaitForSeconds(stickerPackQueueLaunchDelay);

			// Packs are processed one at a time in queue order; the next pack is created only
			// after the previous one's good slice and explosion finish.
			foreach (var pack in recollectedStickerPackQueue)
			{
				// Create sticker pack instance
				StickerPackView stickerPackView = CreateStickerPackView(pack);

				// Temporarily move stickerPack somewhere outside so no player can interact with it
				stickerPackView.transform.position = new Vector3(1000.0f, 0, 0);

				if (stickerPackArrivalAudio) SoundMgr.PlaySoundOnCam(stickerPackArrivalAudio, 0.2f, false);

				// Slicing stays off during the arrival, so the pack cannot be sliced until Launch
				// has placed it and its arrival has finished.
				stickerPackView.Sliceable.InteractionEnabled = false;

				yield return StartCoroutine(stickerPackViewer.Launch(stickerPackView));

				stickerPackView.Sliceable.InteractionEnabled = true;

				Slice goodSlice = null;

				// Polls each frame. Only slices that just began on a sliceable known from
				// sliceableStickerPackMap count. Each bad one blocks the loop while it animates
				// and ends, and the first good one leaves the loop.
				while (goodSlice == null)
				{
					foreach (var slice in sliceSystem.Slices)
					{
						if (slice.JustBegun && sliceableStickerPackMap.ContainsKey(slice.sliceable))
						{
							if (slice.GoodSlice)
							{
								goodSlice = slice;
								break;
							}

							yield return StartCoroutine(AnimateBadSlice(slice, stickerPackView));
						}
					}

					yield return null;
				}

				yield return StartCoroutine(AnimateGoodSlice(goodSlice, stickerPackView));

				goodSlice = null;
			}


			// Cleared only after all packs are done, so GetRecollectionQueueCount reports the full
			// queue for the whole run.
			recollectedStickerPackQueue.Clear();


			yield return new WaitForSeconds(0.5f);


			// Started without waiting, so onFinish and the viewer fade overlap it: onFinish runs
			// 0.5 s into its 2.3 s timeline, and the desktop is unlocked only once it completes.
			Coroutine stickersGoToDesktopCoroutine = StartCoroutine(AnimateStickersGoToDesktop());


			yield return new WaitForSeconds(0.5f);


			if (onFinish != null) onFinish();


			stickerPackViewer.SetVisible(false, true);


			yield return stickersGoToDesktopCoroutine;

			stickerViewManager.MultiDesktop.SetInteractable(true);
		}


		private StickerPackView CreateStickerPackView(Packs.StickerPack stickerPack)
		{
			// Zenject's instantiator injects the new prefab's fields; position and scale are reset
			// before Launch places the view.
			StickerPackView stickerPackView = instantiator.InstantiatePrefabForComponent<StickerPackView>(stickerPackViewPrefab);

			stickerPackView.transform.localScale = Vector3.one;
			
			stickerPackView.transform.position = Vector3.zero;

			// Track
			stickerPackViewMap[stickerPackView] = stickerPack;
			
			return stickerPackView;
		}


		private void OnStickerPackAdded(StickerPackView stickerPackView)
		{
			// Unity's overloaded bool check skips views whose GameObject has already been
			// destroyed.
			if (stickerPackView.gameObject)
			{
				sliceableStickerPackMap[stickerPackView.Sliceable] = stickerPackView;
			}
		}


		private void OnStickerPackRemoved(StickerPackView stickerPackView)
		{
			if (stickerPackView.gameObject)
			{
				sliceableStickerPackMap.Remove(stickerPackView.Sliceable);
				stickerPackViewMap.Remove(stickerPackView);
			}
		}


		private IEnumerator AnimateGoodSlice(Slice slice, StickerPackView stickerPackView)
		{
			// Pack and position are read before the slice animation runs, and the explosion starts
			// from that captured position.
			var stickerPack = stickerPackViewMap[stickerPackView];
			var stickerPackPosition = stickerPackView.transform.position;

			// Not awaited; the 1.2 s wait below matches the duration passed to the slice
			// animation.
			StartCoroutine(slice.sliceable.AnimateGoodSlice(slice.enterPosition, slice.exitPosition, 1.2f, null, stickerPackExplosionForce, 1.2f, 0.05f));

			yield return new WaitForSeconds(1.2f);

			yield return AnimateStickerPackExplosion(stickerPack, stickerPackPosition);

			stickerPackViewMap[stickerPackView].SetRecollected(true, true);

			slice.End();

			yield return new WaitForSeconds(stickerPackExplosionDelay);
		}


		private IEnumerator AnimateBadSlice(Slice slice, StickerPackView stickerPackView)
		{
			yield return StartCoroutine(slice.sliceable.AnimateBadSlice(slice.enterPosition, slice.exitPosition, 0.75f, null));

			slice.End();
		}


		private IEnumerator AnimateStickerPackExplosion(Packs.StickerPack stickerPack, Vector3 position)
		{
			List<StickerView> explodedStickers = new List<StickerView>();

			// First pass creates one hidden, non-interactable view per sticker and records it both
			// for this explosion and for the later desktop move. The instances are saved before
			// any view is shown.
			foreach (var sticker in stickerPack.StickersPopulated)
			{
				StickerView newSticker = stickerViewManager.CreateStickerInstanceView(sticker);

				// Move stickerView to parent container to control stacking
				newSticker.transform.SetParent(stickerPackViewer.StickerContainer);

				newSticker.gameObject.SetActive(false);

				recollectedStickers.Add(newSticker);
				explodedStickers.Add(newSticker);

				newSticker.SetInteractable(false);
			}

			stickerViewManager.SaveStickerInstances(updateSpatialInfo: true);
			
			yield return null;

			Coroutine animation = null;

			foreach (var sticker in explodedStickers)
			{
				Transform stickerTransform = sticker.transform;

				// Put sticker transform to original scale so we know how much to decrease later
				stickerTransform.localScale = Vector3.one;

				float currentScale = stickerTransform.localScale.x;

				float targetScale = currentScale * 3.0f;

				sticker.gameObject.SetActive(true);

				// Disabled during the burst and re-enabled below, where it takes the scale the
				// burst leaves as its original scale.
				sticker.GetComponent<MovableScaler>().enabled = false;

				// Each sticker grows from 1 to 3 over 0.6 s. Only the last started Coroutine is
				// kept, so the wait below ends when that last one does.
				animation = StartCoroutine(AnimationUtils.Scale(stickerTransform, currentScale, targetScale, 0.6f, Ease.BackOut, Ease.BackOut, Ease.Linear));

				Vector3 startPosition = position;

				// Unity's int overload gives a whole-number x from -5 to 4, y is a float between
				// -4 and 3, and z is kept. Stickers start 0.1 s apart, so five stickers take 0.5 s
				// to launch.
				Vector3 endPosition = new Vector3(Random.Range(-5, 5), Random.Range(3.0f, -4.0f), sticker.transform.position.z);

				StartCoroutine(AnimationUtils.Move(stickerTransform, startPosition, endPosition, 1.5f, Ease.QuadIn, Ease.QuadIn, true));

				if (stickerPackExplosionAudio) SoundMgr.PlaySoundOnCam(stickerPackExplosionAudio, 0.4f, false);

				yield return new WaitForSeconds(0.1f);
			}

			// If the pack has no stickers, animation is still null and this waits one frame.
			yield return animation;

			foreach (var sticker in explodedStickers)
			{
				MovableScaler movableScaler = sticker.GetComponent<MovableScaler>();

				// Enable MovableScaler
				movableScaler.enabled = true;

				// Update movableScaler scale to the current one
				movableScaler.SetOriginalScaleInternal(sticker.transform.localScale.x, false);
			}

			if (stickerPackToDesktopEndAudio) SoundMgr.PlaySoundOnCam(stickerPackToDesktopEndAudio, 0.4f, false);
		}


		private IEnumerator AnimateStickersGoToDesktop()
		{
			if (stickerPackToDesktopAudio) SoundMgr.PlaySoundOnCam(stickerPackToDesktopAudio, 0.4f);
			
			// The scale coroutines run on each sticker itself. Timeline: grow from 1 to 1.5 in 0.5
			// s, and at 1.3 s shrink back with an elastic ease over 1 s. The end sound plays at
			// 1.9 s, and at 2.3 s, when the shrink finishes, the stickers become interactable and
			// join the current desktop.
			foreach (var sticker in recollectedStickers)
			{
				sticker.StartCoroutine(AnimationUtils.Scale(sticker.transform, 1.0f, 1.5f, 0.5f, Ease.QuadOut, Ease.QuadOut, Ease.QuadOut));
			}

			yield return new WaitForSeconds(1.3f);
			
			foreach (var sticker in recollectedStickers)
			{
				sticker.StartCoroutine(AnimationUtils.Scale(sticker.transform, 1.5f, 1.0f, 1.0f, Ease.ElasticOut, Ease.ElasticOut, Ease.ElasticOut));
			}

			yield return new WaitForSeconds(0.6f);

			if (stickerPackToDesktopEndAudio) SoundMgr.PlaySoundOnCam(stickerPackToDesktopEndAudio, 0.4f);

			yield return new WaitForSeconds(0.4f);

			foreach (var sticker in recollectedStickers)
			{
				sticker.SetInteractable(true);

				stickerViewManager.AddToCurrentDesktop(sticker);
			}
		}
	}
}
