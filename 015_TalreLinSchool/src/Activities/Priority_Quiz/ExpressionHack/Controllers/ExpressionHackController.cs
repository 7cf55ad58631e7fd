/*
 * Drives one expression hack: it sets the expression to solve, listens to the merger, and on a
 * complete merge runs a success sequence around the hack matrix view. The sequence raises begin
 * when the success view appears, acknowledge once that view is hidden, and end after the matrix
 * hides, so listeners such as the level controller advance on acknowledge. A failed merge attempt
 * only raises onTargetFailure, and merge hints are switched off while a merge is running.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using TalreLin.School.Activities.PlaceValueBuilder_Quiz;
using TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View;
using DG.Tweening;
using Humanizer;
using JetBrains.Annotations;
using UnityEngine;
using valrovia.ExpressionViewer;
using valrovia.Expressions;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.Controllers
{
	public class ExpressionHackController : MonoBehaviour
	{
		[Serializable]
		public class HackTarget
		{
			public string expression;

			public bool considerNonDiacriticParenthesis;
		}

		public delegate void ExpressionHackEvent();

		[Header("Dependencies")]
		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewController controller;

		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewMerger merger;

		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewMergeHintController mergeHintController;

		[SerializeField]
		[UsedImplicitly]
		private HackMatrixView matrix;

		[SerializeField]
		[UsedImplicitly]
		private valrovia.ViewSystem.View success;

		public valrovia.ViewSystem.View Success => success;

		public event ExpressionHackEvent onTargetSuccessBegin;

		public event ExpressionHackEvent onTargetSuccessAcknowledge;

		public event ExpressionHackEvent onTargetSuccessEnd;

		public event ExpressionHackEvent onTargetFailure;

		public event ExpressionHackEvent onTargetSet;

		private void Start()
		{
			merger.onExpressionMergeUnsuccessfulAttempt += OnExpressionMergeUnsuccessfulAttempt;
			merger.onExpressionMergeEnd += OnExpressionMergeSuccess;
		}

		private void Update()
		{
			// Checked every frame, so hints are offered only when no merge is in progress.
			mergeHintController.Enabled = !merger.Merging;
		}

		private void OnDestroy()
		{
			merger.onExpressionMergeUnsuccessfulAttempt -= OnExpressionMergeUnsuccessfulAttempt;
			merger.onExpressionMergeEnd -= OnExpressionMergeSuccess;
		}

		private IEnumerator HackTargetSuccessAnimation()
		{
			// An active matrix plays its disappear animation before it is shown again with update
			// animation off.
			if (matrix.gameObject.activeInHierarchy)
			{
				yield return matrix.Disappear();
			}
			matrix.AnimateUpdate = false;
			yield return matrix.SetVisibleAsync(true);
			success.SetVisible(true);
			if (this.onTargetSuccessBegin != null)
			{
				this.onTargetSuccessBegin();
			}
			// Waits until something else hides the success view; acknowledge and end are not
			// raised before that.
			yield return new WaitWhile(() => success.Visible);
			if (this.onTargetSuccessAcknowledge != null)
			{
				this.onTargetSuccessAcknowledge();
			}
			yield return matrix.SetVisibleAsync(false);
			if (this.onTargetSuccessEnd != null)
			{
				this.onTargetSuccessEnd();
			}
		}

		public IEnumerator HackMatrix()
		{
			// The level controller runs this after the last target when it doesn't loop: the
			// success view hides and the matrix shows with its update animation on.
			success.SetVisible(false);
			matrix.AnimateUpdate = true;
			yield return matrix.SetVisibleAsync(true);
		}

		private void OnExpressionMergeSuccess(ExpressionView expression, ExpressionNodeView node, float progress)
		{
			// Only a merge event that reports progress of exactly 1 starts the success sequence;
			// partial merges do nothing here.
			if (progress == 1f)
			{
				StartCoroutine(HackTargetSuccessAnimation());
			}
		}

		private void OnExpressionMergeUnsuccessfulAttempt(ExpressionView expression, ExpressionNodeView node, float progress)
		{
			if (this.onTargetFailure != null)
			{
				this.onTargetFailure();
			}
		}

		public Sequence SetHackTarget(Expression expression, bool considerNonDiacriticParenthesis = false, bool restartHintPerTarget = true)
		{
			if (restartHintPerTarget)
			{
				// Resets the used hint count, so hints counted on earlier targets don't carry
				// over.
				mergeHintController.UsedHints = 0;
			}
			// Returns the controller's tween sequence, so callers can wait for the expression
			// change or chain onto it.
			return controller.SetExpressionAsync(expression, considerNonDiacriticParenthesis);
		}
	}
}
