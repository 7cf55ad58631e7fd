/*
 * Plays short effect sounds for sticker desktop events and cycles background music. Start
 * subscribes to events from the MultiDesktop and the StickerViewManager. Each sticker view the
 * manager adds is then given handlers that match its subtype. Every effect goes through PlaySound
 * at fxVolume, which skips clips that are not assigned. Update reapplies musicVolume to the music
 * source each frame. When the source stops, Update moves to the next clip in musics.
 */
using System.Collections.Generic;
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Views.Sticker;
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Sound
{
	public class StickerZoneSoundSystem : MonoBehaviour
	{
		[Header("Dependencies")]
		[SerializeField]
		private StickerViewManager stickerViewManager;
		[SerializeField]
		private MultiDesktop multiDesktop;
		[SerializeField]
		private AudioSource musicAudioSource;

		/// <summary>
		/// Both volumes lie in 0 to 1. musicVolume is pushed to the music source every frame, and
		/// fxVolume is passed with each effect.
		/// </summary>
		[Header("Parameters")]
		[Range(0f, 1f)]
		[SerializeField]
		private float musicVolume;
		[Range(0f, 1f)]
		[SerializeField]
		private float fxVolume;
		[SerializeField]
		private AudioClip elementMoveBegin;
		[SerializeField]
		private AudioClip elementMoveEnd;
		[SerializeField]
		private AudioClip elementAdded;
		[SerializeField]
		private AudioClip elementAddedToCollection;
		[SerializeField]
		private AudioClip desktopChange;
		[SerializeField]
		private AudioClip backgroundOpen;
		[SerializeField]
		private AudioClip backgroundClose;
		[SerializeField]
		private AudioClip backgroundApply;
		[SerializeField]
		private AudioClip backgroundCancel;
		[SerializeField]
		private AudioClip appOpen;
		[SerializeField]
		private AudioClip appClose;
		[SerializeField]
		private AudioClip appLaunch;
		[SerializeField]
		private AudioClip appLaunchFailed;
		[SerializeField]
		private AudioClip collectionOpen;
		[SerializeField]
		private AudioClip collectionClose;
		[SerializeField]
		private AudioClip collectionComplete;
		[SerializeField]
		private AudioClip collectionRewardStart;
		[SerializeField]
		private AudioClip collectionRewardExplode;
		[SerializeField]
		private AudioClip stickerFlip;
		/// <summary>
		/// Played in list order by Update, wrapping from the last track back to the first. The list
		/// must hold at least one clip once the source stops, because its Count is used as a
		/// modulus.
		/// </summary>
		[SerializeField]
		private List<AudioClip> musics;
		[SerializeField]
		private float delayMin = 1f;
		[SerializeField]
		private float delayMax = 5f;

		void Start()
		{
			multiDesktop.onElementAdded += OnElementAdded;
			multiDesktop.onElementMoveBegin += OnElementMoveBegin;
			multiDesktop.onElementMoveEnd += OnElementMoveEnd;
			multiDesktop.onDesktopChange += OnDesktopChange;

			// Random.Range with int arguments returns 1 to 4 inclusive, so the first track starts
			// after a whole-number delay of 1 to 4 seconds.
			musicAudioSource.PlayDelayed(Random.Range(1, 5));
			// Looping is turned off so the clip ends, isPlaying becomes false and Update can
			// advance to the next track.
			musicAudioSource.loop = false;

			stickerViewManager.Added += StickerAdded;
			stickerViewManager.CollectionComplete += OnCollectionComplete;
			stickerViewManager.CollectionRewardStart += OnCollectionRewardStart;
			stickerViewManager.CollectionRewardExplode += OnCollectionRewardExplode;
			stickerViewManager.AppLaunch += OnAppLaunch;
			stickerViewManager.AppLaunchFailed += OnAppLaunchFailed;
		}

		void Update()
		{
			// Reassigned each frame so changes to musicVolume in the inspector take effect while
			// the scene runs.
			musicAudioSource.volume = musicVolume;
			if (!musicAudioSource.isPlaying)
			{
				// IndexOf returns -1 when the current clip is not in the list (for example, no
				// clip yet), which gives index 0. With three tracks and the current one at index
				// 2, the next index is (2+1)%3 = 0.
				var i = (musics.IndexOf(musicAudioSource.clip) + 1) % musics.Count;
				musicAudioSource.clip = musics[i];
				musicAudioSource.PlayDelayed(Random.Range(1, 5));
			}
		}

		/// <summary>
		/// Only one set of handlers is attached per view. The first subtype that matches returns
		/// early, so background, collection and app views never receive the flip handler.
		/// </summary>
		private void StickerAdded(StickerView s)
		{
			// The cast yields null for other subtypes, and Unity's bool conversion of the result
			// then fails the check.
			var background = s as StickerBackgroundView;
			if (background)
			{
				background.onOpen += OnBackgroundOpen;
				background.onClose += OnBackgroundClose;
				background.onApply += OnBackgroundApply;
				background.onCancel += OnBackgroundCancel;
				return;
			}
			var col = s as StickerCollectionView;
			if (col)
			{
				col.onExpanded += OnCollectionExpand;
				col.onCollapsed += OnCollectionCollapse;
				return;
			}
			var app = s as StickerAppView;
			if (app)
			{
				app.Open += OnAppOpen;
				app.Close += OnAppClose;
				return;
			}
			s.onFlip += OnStickerFlip;
		}

		/// <summary>
		/// Every effect passes through here, so a clip left unassigned in the inspector stays
		/// silent instead of being passed to SoundMgr.
		/// </summary>
		private void PlaySound(AudioClip clip)
		{
			if (clip)
			{
				SoundMgr.PlaySoundOnCam(clip, fxVolume);
			}
		}

		private void OnStickerFlip(StickerView obj)
		{
			PlaySound(stickerFlip);
		}

		private void OnCollectionComplete(StickerCollectionView obj)
		{
			if (collectionComplete)
			{
				PlaySound(collectionComplete);
			}
		}

		private void OnCollectionRewardExplode(StickerCollectionView obj)
		{
			if (collectionRewardExplode)
			{
				PlaySound(collectionRewardExplode);
			}
		}

		private void OnCollectionRewardStart(StickerCollectionView obj)
		{
			if (collectionRewardStart)
			{
				PlaySound(collectionRewardStart);
			}
		}

		/// <summary>
		/// Sounds only when the collapse is animated, so a collapse without animation makes no
		/// sound.
		/// </summary>
		private void OnCollectionCollapse(StickerCollectionView obj, bool animate)
		{
			if (collectionClose != null && animate)
			{
				PlaySound(collectionClose);
			}
		}

		private void OnCollectionExpand(StickerCollectionView obj, bool animate)
		{
			if (collectionOpen != null && animate)
			{
				PlaySound(collectionOpen);
			}
		}

		private void OnAppLaunch(StickerAppView obj)
		{
			if (appLaunch != null)
			{
				PlaySound(appLaunch);
			}
		}

		private void OnAppLaunchFailed(StickerAppView obj)
		{
			if (appLaunchFailed)
			{
				PlaySound(appLaunchFailed);
			}
		}

		private void OnAppClose(StickerAppView obj)
		{
			if (appClose != null)
			{
				PlaySound(appClose);
			}
		}

		private void OnAppOpen(StickerAppView obj)
		{
			if (appOpen != null)
			{
				PlaySound(appOpen);
			}
		}

		private void OnBackgroundCancel(StickerBackgroundView obj)
		{
			if (backgroundCancel != null)
			{
				PlaySound(backgroundCancel);
			}
		}

		private void OnBackgroundApply(StickerBackgroundView obj)
		{
			if (backgroundApply != null)
			{
				PlaySound(backgroundApply);
			}
		}

		private void OnBackgroundClose(StickerBackgroundView obj)
		{
			if (backgroundClose != null)
			{
				PlaySound(backgroundClose);
			}
		}

		private void OnBackgroundOpen(StickerBackgroundView obj)
		{
			if (backgroundOpen != null)
			{
				PlaySound(backgroundOpen);
			}
		}

		private void OnDesktopChange(Container obj)
		{
			if (desktopChange)
			{
				PlaySound(desktopChange);
			}
		}

		private void OnElementMoveEnd(Container d, Element e, Vector3 p)
		{
			if (elementMoveEnd)
			{
				PlaySound(elementMoveEnd);
			}
		}

		private void OnElementMoveBegin(Container d, Element e, Vector3 p)
		{
			if (elementMoveBegin)
			{
				PlaySound(elementMoveBegin);
			}
		}

		/// <summary>
		/// Stickers that are not interactable make no sound. The element must carry a StickerView,
		/// because the lookup result is used directly. A StickerCollectionView on the target
		/// container selects elementAddedToCollection; without one, elementAdded plays.
		/// </summary>
		private void OnElementAdded(Container d, Element e)
		{
			var s = e.GetComponent<StickerView>();
			if (!s.GetInteractable())
				return;
			var col = d.GetComponent<StickerCollectionView>();

			if (!col)
			{
				if (elementAdded)
				{
					PlaySound(elementAdded);
				}
			}
			else
			{
				if (elementAddedToCollection)
				{
					PlaySound(elementAddedToCollection);
				}
			}
		}
	}
}
