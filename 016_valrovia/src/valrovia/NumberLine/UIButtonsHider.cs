/*
 * Fades out and disables a canvas group of buttons while either the drag point or the drag-point
 * creator is being dragged, and fades it back in when the drag ends. Start fetches the CanvasGroup
 * and subscribes to both sources; OnDestroy unsubscribes. Each change kills any running tween and
 * starts a 0.5 s fade.
 */
using DG.Tweening;
using UnityEngine;
using VALROVIA.NumberLine.Strategy;

namespace VALROVIA.NumberLine
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIButtonsHider : MonoBehaviour
    {
        private CanvasGroup canvasGroup; 

        [SerializeField]
        private StrategyDragPoint dragPoint;
        [SerializeField]
        private StrategyDragPointCreator dragPointCreator;

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>(); 

            dragPoint.onDragBegin += Hide;
            dragPoint.onDragEnd += Show;

            dragPointCreator.onDragBegin += Hide;
            dragPointCreator.onDragEnd += Show;
        }

        private void OnDestroy()
        {
            dragPoint.onDragBegin -= Hide;
            dragPoint.onDragEnd -= Show;

            dragPointCreator.onDragBegin -= Hide;
            dragPointCreator.onDragEnd -= Show;
        }

        private void Show(UnityEngine.EventSystems.PointerEventData obj)
        {
            ShowButtons(true); 
        }

        private void Hide(UnityEngine.EventSystems.PointerEventData obj)
        {
            ShowButtons(false);
        }

        private void ShowButtons(bool show)
        {
            // A repeated request for the current state returns early, so a second drag begin does
            // not restart the fade.
            if(canvasGroup.interactable == show)
            {
                return; 
            }

            canvasGroup.interactable = canvasGroup.blocksRaycasts = show; 

            // DOKill(false) stops the previous fade without completing it, so the new fade starts
            // from the current alpha.
            canvasGroup.DOKill(false); 
            canvasGroup.DOFade(show ? 1 : 0, 0.5f); 
        }
    }
}
