/*
 * Plays one of several end-of-task animations, instantiated from the prefab in the settings,
 * together with a random voice clip and a random effect clip. Update reports completion in two
 * steps: End when the animator's first layer reaches normalized time 1, then EndFade once no child
 * particle system has live particles, at which point the animator's object is hidden. In tester
 * mode Play does nothing and IsPlaying reports false.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Menus.SuccessfulFeedback
{
	public class FeedbackPlayer : MonoBehaviour
	{
		public delegate void AnimationPlayerEvent();

		[Inject]
		private TeacherMode teacherMode;
		
		[Inject(Optional = true), SerializeField]
		private Settings localizedSettings;

		/// <summary>
		/// Filled after the prefab instance is added, so it includes particle systems inside the
		/// instance, inactive ones too.
		/// </summary>
		private List<ParticleSystem> particles;

		[SerializeField]
		private List<AudioClip> animationStartSound;

		[SerializeField]
		private List<AudioClip> animationStartFx;

		private Animator current;
		
		private Animator currentFading;

		public bool soundEnabled = true;

		public List<Animator> Animators { get; private set; }

		public event AnimationPlayerEvent End;

		public event AnimationPlayerEvent EndFade;

		private void Start()
		{
			Initialize();
		}

		private void Update()
		{
			// Moving current to currentFading makes End fire once while fade tracking continues.
			if (current && HasFinished())
			{
				currentFading = current;
				current = null;
				End?.Invoke();
			}

			// With current cleared, HasFinished returns true, so only particles decide; if Play
			// has set a new current meanwhile, the fade also waits for that animation.
			if (currentFading && HasFinishedAndFaded())
			{
				currentFading.gameObject.SetActive(false);
				currentFading = null;
				EndFade?.Invoke();
			}
		}

		private void PlayRandomFX()
		{
			if (soundEnabled)
			{
				SoundMgr.PlaySoundOnCam(animationStartFx[Random.Range(0, animationStartFx.Count)], 0.4f, false);
			}
		}

		private void PlayRandomSound()
		{
			if (soundEnabled)
			{
				SoundMgr.PlaySoundOnCam(animationStartSound[Random.Range(0, animationStartSound.Count)], 0.4f, false);
			}
		}

		private void Initialize()
		{
			var newInstance = Instantiate(localizedSettings.endAnimsPrefab, transform);
			Animators = newInstance.transform.GetComponentsInChildren<Animator>(true).ToList();
			foreach (var curAnim in Animators)
			{
				foreach (var anchor in curAnim.transform.GetComponentsInChildren<GUIAnchor>(true))
				{
					// Every anchor gets the first Camera found under this object, then recomputes
					// its position.
					anchor.m_Cam = GetComponentInChildren<Camera>();
					anchor.RefreshPos();
				}
			}
			// All animations start hidden; Play activates exactly one.
			Animators.ForEach(a => a.gameObject.SetActive(false));
			particles = GetComponentsInChildren<ParticleSystem>(true).ToList();
		}

		public void Play()
		{
			// The integer Random.Range excludes its upper bound, so any index from 0 to Count - 1
			// can be picked.
			Play(Random.Range(0, Animators.Count));
		}

		public void Play(int index)
		{
			if (teacherMode.TesterMode)
			{
				return;
			}
			
			// Out-of-range indices are clamped; with 3 animators, 5 becomes 2 and -1 becomes 0.
			index = Mathf.Clamp(index, 0, Animators.Count - 1);
			var animator = Animators[index];
			Animators.ForEach(a => a.gameObject.SetActive(false));
			animator.gameObject.SetActive(true);
			PlayRandomSound();
			PlayRandomFX();
			current = animator;
		}

		public bool IsPlaying()
		{
			if (teacherMode.TesterMode)
			{
				return false;
			}
			
			if (current)
			{
				// A normalized time below 1 on layer 0 means the first pass of the state is not
				// complete.
				return current.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
			}
			return false;
		}

		public bool HasFinished()
		{
			if (current)
			{
				return current.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
			}
			// No current animation counts as finished.
			return true;
		}

		public bool HasFinishedAndFaded()
		{
			if (HasFinished())
			{
				// Faded means no particle system still has live particles.
				return particles.FindAll(p => p.particleCount > 0).Count == 0;
			}
			return false;
		}
		
		[System.Serializable]
		public class Settings
		{
			public GameObject endAnimsPrefab;
		}
	}
}
