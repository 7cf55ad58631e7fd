/*
 * Shows a short error flash: a background image fades in, holds, then fades out, played as a
 * series of actions that the action manager advances every frame, with a sound for each accepted
 * notification. The static Notify finds an ErrorNotifier in the scene and triggers it. A call made
 * while a flash is running is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;
using TalreLin.AccountServices.TeacherAccess;
using Zenject;

namespace TalreLin.School.Core.Menus.ErrorFeedback
{
	public class ErrorNotifier : MonoBehaviour
	{
		[SerializeField]
		private GameObject root;

		[SerializeField]
		private Image background;

		[SerializeField]
		private float transitionLength;

		[SerializeField]
		private float waitLength;

		private ActionMgr actionManager = new ActionMgr();

		/// <summary>
		/// Fully transparent; fades blend between this and the color the background had at Start.
		/// </summary>
		private readonly Color inactiveColor = new Color(255, 255, 255, 0);

		private Color initialColor = Color.white;

		private bool isNotifying;

		private void Start()
		{
			// Captured before Setup makes the background transparent, so fades return to the
			// designed color.
			initialColor = background.color;
			Setup();
			root.SetActive(true);
			actionManager.Start();
		}

		private void OnDestroy()
		{
			actionManager.Clear();
		}

		private void Update()
		{
			actionManager.Update();
		}

		private void Setup()
		{
			background.color = inactiveColor;
		}

		public void DisplayError()
		{
			// The flag is set and cleared by the first and last actions of the series, so it spans
			// the whole flash.
			if (isNotifying)
			{
				return;
			}

			// Drops any queued sequence before the new one is added.
			actionManager.Clear();
			
			var duration = waitLength;

			var serie = new ActionSerie();
			// Order: flag on, fade in, hold for waitLength, fade out, flag off.
			serie.AddAction(ActionSetNotifying(true));
			serie.AddAction(ActionErrorDisplay(true));
			serie.AddAction(new ActionWait(duration));
			
			serie.AddAction(ActionErrorDisplay(false));
			serie.AddAction(ActionSetNotifying(false));
			
			actionManager.Add(serie);
			
			SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false);
		}

		private ActionBase ActionErrorDisplay(bool reveal)
		{
			var rFrom = reveal ? 0 : 1;
			var rTo = reveal ? 1 : 0;
			var ease = reveal ? Ease.QuadInOut : Ease.QuadOut;
			// Each fade takes half of transitionLength, so fade in and fade out together last
			// transitionLength; for example 1 second gives 0.5 seconds each.
			var error = new ActionInterpolate(ease, rFrom, rTo, transitionLength * 0.5f, null);
			error.m_UpdateValue += delegate
			{
				// The interpolated value maps 0 to transparent and 1 to the initial color.
				background.color = Color.Lerp(inactiveColor, initialColor, error.GetValue());
			};
			return error;
		}

		private ActionBase ActionSetNotifying(bool notifying)
		{
			var action = new ActionDelegate();
			action.StartActionEvent += delegate
			{
				isNotifying = notifying;
			};
			return action;
		}

		public static void Notify()
		{
			var notifier = FindObjectOfType<ErrorNotifier>();
			if (notifier != null)
			{
				notifier.DisplayError();
			}
		}
	}
}
