/*
 * Turns a click on a sushi array into a cover toggle. A click that does not end a drag first sets
 * the cover text to "?" if the cover is hidden, then toggles the cover through the controller. In
 * the following LateUpdate it cancels any contextual action.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiArrayCoverClickHandler : MonoBehaviour, IDragHandler, IPointerClickHandler
    {
        [InjectOptional]
        private SushiContextualActionsManager actionManager = null;

        [SerializeField]
        private SushiArrayCoverController coverController;

        private bool drag = false;
        private bool clicked = false;

        public void OnDrag(PointerEventData eventData)
        {
            drag = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A drag sets the flag, so the release that ends it toggles nothing; every click
            // clears the flag again.
            if(!drag)
            {
                clicked = true;

                if(!coverController.Cover)
                    coverController.SetCoverExpression("?");

                coverController.ToggleCover();
            }

            drag = false;
        }

        private void LateUpdate()
        {
            if(clicked)
            {
                actionManager?.Cancel();
                clicked = false;
            }
        }
    }
}
