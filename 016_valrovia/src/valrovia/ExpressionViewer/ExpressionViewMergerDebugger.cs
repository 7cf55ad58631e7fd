/*
 * Logs the sibling ExpressionViewMerger's merge endings, failed merge attempts and expression
 * resets, each with the progress the merger reports.
 */
using UnityEngine;

namespace valrovia.ExpressionViewer
{
    [RequireComponent(typeof(ExpressionViewMerger))]
    public class ExpressionViewMergerDebugger : MonoBehaviour
    {
        private ExpressionViewMerger merger;

        /// <summary>
        /// Subscribes to three merger events; OnDestroy removes the same three handlers.
        /// </summary>
        void Start()
        {
            merger = GetComponent<ExpressionViewMerger>();
            merger.onExpressionMergeEnd += OnExpressionMergeSuccess;
            merger.onExpressionMergeUnsuccessfulAttempt += OnExpressionMergeFailure;
            merger.onExpressionSet += onExpressionRefresh;
        }

        void OnDestroy()
        {
            merger.onExpressionMergeEnd -= OnExpressionMergeSuccess;
            merger.onExpressionMergeUnsuccessfulAttempt -= OnExpressionMergeFailure;
            merger.onExpressionSet -= onExpressionRefresh;
        }

        /// <summary>
        /// Bound to onExpressionMergeEnd, so it logs when a queued merge's animation finishes, not
        /// when the merge is requested.
        /// </summary>
        private void OnExpressionMergeSuccess(ExpressionView expression, ExpressionOperatorView operatorView, float progress)
        {
            Debug.Log("Merge Success " + progress);
        }

        private void OnExpressionMergeFailure(ExpressionView expression, ExpressionOperatorView operatorView, float progress)
        {
            Debug.Log("Merge Failure " + progress);
        }

        private void onExpressionRefresh(ExpressionView expression, float progress)
        {
            Debug.Log("Refresh " + progress);
        }
    }
}
