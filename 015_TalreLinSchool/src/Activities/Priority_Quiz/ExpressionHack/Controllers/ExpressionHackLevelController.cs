/*
 * Steps through a list of hack targets, handing each one to ExpressionHackController and moving on
 * when the player acknowledges a success. After the last target it restarts at the first when
 * autoLoop is set; otherwise it shows the matrix animation. Changing target clears the expression
 * history and sets the hint controller's parenthesis mode before the expression is set. Inspector
 * debug toggles move forward or back with wrap-around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using valrovia.ExpressionViewer;
using valrovia.Expressions;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.Controllers
{
	public class ExpressionHackLevelController : MonoBehaviour
	{
		[Serializable]
		public class HackTarget
		{
			public string expression;

			public bool considerNonDiacriticParenthesis;

			public int maxHints = -1;
		}

		public delegate void ExpressionHackLevelEvent(int entryIndex);

		[Header("Dependencies")]
		[SerializeField]
		[UsedImplicitly]
		private ExpressionHackController controller;

		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewMergeHintController mergeHintController;

		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewHistoryController historyController;

		[Header("Parameters")]
		[SerializeField]
		private List<HackTarget> targets;

		[SerializeField]
		private bool restartHintPerTarget;

		[SerializeField]
		private bool autoStart;

		[SerializeField]
		private bool autoLoop;

		[Header("Debug")]
		[SerializeField]
		private bool debugNext;

		[SerializeField]
		private bool debugPrevious;

		private int currentTargetIndex;

		public IEnumerable<HackTarget> Targets
		{
			get
			{
				return targets;
			}
			set
			{
				targets = value.ToList();
				// Always resets to the first target; on an empty list Mathf.Clamp(0, 0, -1) yields
				// -1.
				currentTargetIndex = Mathf.Clamp(0, 0, targets.Count - 1);
			}
		}

		public int CurrentTargetIndex
		{
			get
			{
				return currentTargetIndex;
			}
			private set
			{
				// Rejects any index outside 0..Count-1. For example, with three targets, 3 clamps
				// to 2, so it throws before the field changes.
				if (Mathf.Clamp(value, 0, targets.Count - 1) != value)
				{
					throw new ArgumentException($"Index {value} is out of bounds for target list of size {targets.Count}");
				}
				currentTargetIndex = value;
			}
		}

		public HackTarget CurrentTarget => targets[currentTargetIndex];

		public event ExpressionHackLevelEvent onHackTargetSuccess;

		public event ExpressionHackLevelEvent onHackTargetFailure;

		public event ExpressionHackLevelEvent onHackTargetSet;

		private void Start()
		{
			controller.onTargetSuccessAcknowledge += OnTargetSuccessAcknowledge;
			if (autoStart)
			{
				// With autoStart the first target is set at Start; otherwise nothing is shown
				// until a caller sets one.
				SetHackTargetIndex(0);
			}
		}

		private void OnDestroy()
		{
			controller.onTargetSuccessAcknowledge -= OnTargetSuccessAcknowledge;
		}

		private void OnTargetSuccessAcknowledge()
		{
			if (currentTargetIndex < targets.Count - 1)
			{
				SetNextHackTarget();
			}
			else if (autoLoop)
			{
				SetHackTargetIndex(0);
			}
			else
			{
				StartCoroutine(controller.HackMatrix());
			}
		}

		private void OnValidate()
		{
			if (debugNext)
			{
				// OnValidate runs when inspector values change, so these flags act as one-shot
				// buttons: each is cleared before the move it triggers, and both moves wrap
				// around.
				debugNext = false;
				SetNextHackTarget(allowLoop: true);
			}
			if (debugPrevious)
			{
				debugPrevious = false;
				SetPreviousHackTarget(loop: true);
			}
		}

		public void SetPreviousHackTarget(bool loop = false)
		{
			// At index 0 without loop this throws instead of staying put; with loop it wraps to
			// the last target.
			if (currentTargetIndex > 0)
			{
				SetHackTargetIndex(currentTargetIndex - 1);
			}
			else if (loop)
			{
				SetHackTargetIndex(targets.Count - 1);
			}
			else
			{
				throw new InvalidOperationException("The index is already zero");
			}
		}

		public void SetNextHackTarget(bool allowLoop = false)
		{
			// At the last index without allowLoop this throws; with allowLoop the next target is
			// index 0.
			if (currentTargetIndex < targets.Count - 1)
			{
				SetHackTargetIndex(currentTargetIndex + 1);
			}
			else if (allowLoop)
			{
				SetHackTargetIndex(0);
			}
			else
			{
				throw new InvalidOperationException("Entry index is at the end of the list");
			}
		}

		public Sequence SetHackTargetIndex(int index)
		{
			// Setting the index first validates it, so a bad index throws before the history or
			// hints change.
			CurrentTargetIndex = index;
			HackTarget currentTarget = CurrentTarget;
			historyController.History.Clear();
			mergeHintController.ConsiderNonDiacriticParenthesis = currentTarget.considerNonDiacriticParenthesis;
			Sequence result = controller.SetHackTarget(new Expression(currentTarget.expression), currentTarget.considerNonDiacriticParenthesis, restartHintPerTarget: true);
			// The event fires once the expression change has been started, not after its sequence
			// finishes.
			if (this.onHackTargetSet != null)
			{
				this.onHackTargetSet(index);
			}
			return result;
		}
	}
}
