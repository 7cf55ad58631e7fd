/*
 * Mirrors merge progress onto the progress view. Setting an expression, finishing a merge and
 * failing a merge each pass the merger's progress to the view. A failure also plays the monitor's
 * error animation and shakes the view.
 */
using System.Runtime.CompilerServices;
using TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View;
using JetBrains.Annotations;
using UnityEngine;
using valrovia.ExpressionViewer;
using valrovia.Expressions;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.Controllers
{
	public class ExpressionHackProgressionViewController : MonoBehaviour
	{
		[SerializeField]
		[UsedImplicitly]
		private ExpressionViewMerger merger;

		[SerializeField]
		[UsedImplicitly]
		private HackProgressView progressionView;

		[SerializeField]
		[UsedImplicitly]
		private HackMonitor monitor;

		private void Start()
		{
			// Handlers attached here are detached in OnDestroy, which keeps the merger from
			// calling into a destroyed object.
			merger.onExpressionSet += OnExpressionSet;
			merger.onExpressionMergeEnd += OnExpressionMergeEnd;
			merger.onExpressionMergeUnsuccessfulAttempt += OnExpressionMergeUnsuccessfulAttempt;
		}

		private void OnDestroy()
		{
			merger.onExpressionSet -= OnExpressionSet;
			merger.onExpressionMergeEnd -= OnExpressionMergeEnd;
			merger.onExpressionMergeUnsuccessfulAttempt -= OnExpressionMergeUnsuccessfulAttempt;
		}

		private void OnExpressionMergeUnsuccessfulAttempt(ExpressionView expression, ExpressionOperatorView node, float progress)
		{
			// On failure the error feedback plays first, and then the progress bar moves to the
			// reported value.
			monitor.ErrorAnimation();
			progressionView.Shake();
			progressionView.SetProgressionAsync(progress);
		}

		private void OnExpressionMergeEnd(ExpressionView expression, ExpressionOperatorView node, float progress)
		{
			progressionView.SetProgressionAsync(progress);
		}

		private void OnExpressionSet(ExpressionView expression, float progress)
		{
			progressionView.SetProgressionAsync(progress);
		}
	}
}
