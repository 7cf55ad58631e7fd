/*
 * Mirrors one displayer onto another: every refresh of the source redraws the target with the same
 * two values, and every clear of the source clears the target.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiDisplayersBinder : MonoBehaviour
    {
        [SerializeField] private SushiDisplayer sourceDisplayer;
        [SerializeField] private SushiDisplayer displayerToRefresh;

        private void Awake()
        {
            sourceDisplayer.onViewRefreshed += RefreshDisplayer;
            sourceDisplayer.onViewCleared += ClearDisplayer;
        }

        private void RefreshDisplayer(SushiDisplayer _sushiDisplayer, int _x, int _y)
        {
            // The values keep the order the source passed, and the target receives them as
            // multiplier then multiplicand.
            displayerToRefresh.Compute(_x, _y);
        }

        private void ClearDisplayer(SushiDisplayer _sushiDisplayer)
        {
            displayerToRefresh.Clear();
        }

        private void OnDestroy()
        {
            if (sourceDisplayer != null)
            {
                sourceDisplayer.onViewRefreshed -= RefreshDisplayer;
                sourceDisplayer.onViewCleared -= ClearDisplayer;
            }
        }
    }
}
