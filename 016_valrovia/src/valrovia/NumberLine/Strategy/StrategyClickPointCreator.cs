/*
 * Turns a click on the number line into a strategy action. When the drag point is interactable,
 * the click only moves the snap point. Otherwise the strategy mode is set to NEW or NEW_CHAIN, and
 * a coroutine adds a point, snaps to it, waits 0.1 s and ends the snap. The stored coroutine
 * reference blocks further clicks until that coroutine finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyClickPointCreator : MonoBehaviour
    {
        [Inject]
        private INumberLineInputsTracker numberLineInputsTracker;
        [Inject]
        private StrategyManager strategyManager;
        [Inject]
        private StrategyCreatorManager creatorManager;

        [SerializeField]
        private StrategyDragPoint dragPoint;

        private Coroutine createNewPointCoroutine;

        private void Awake()
        {
            numberLineInputsTracker.OnNumberLineClicked += OnNumberlineClicked;
        }

        private void OnDestroy()
        {
            numberLineInputsTracker.OnNumberLineClicked -= OnNumberlineClicked;
        }

        void OnNumberlineClicked(INumberLine _numberline, PointerEventData _eventData)
        {
            // Clicks that arrive while a creation is running are dropped, not queued.
            if(createNewPointCoroutine != null)
                return;

            if (dragPoint.Interactable)
            {
                creatorManager.SetSnapPoint(_eventData.pointerCurrentRaycast.screenPosition, true);
            }
            else
            {
                // NEW when the strategy has no last point yet, NEW_CHAIN to continue from the last
                // point.
                StrategyMode mode = strategyManager.LastPoint == null ? StrategyMode.NEW : StrategyMode.NEW_CHAIN;
                strategyManager.SetStrategyMode(mode);

                createNewPointCoroutine = StartCoroutine(CreateNewPointCoroutine(_eventData));
            }
        }

        IEnumerator CreateNewPointCoroutine(PointerEventData _eventData)
        {
            // The coroutine reference is cleared once the coroutine ends, whether adding succeeds
            // or not.
            if (creatorManager.AddNewPoint(_eventData))
            {
                creatorManager.SetSnapPoint(_eventData);

                // The snap stays active for 0.1 s before SnapEnd is called.
                yield return new WaitForSeconds(0.1f);

                creatorManager.SnapEnd();
            }
            else
            {
                // Waits a frame so the reference is set by StartCoroutine before it is cleared.
                yield return null;
            }

            createNewPointCoroutine = null;
        }
    }
}
