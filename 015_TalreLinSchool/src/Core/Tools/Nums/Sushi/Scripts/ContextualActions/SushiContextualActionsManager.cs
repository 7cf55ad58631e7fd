/*
 * Routes touches on created sushis to child click and drag handlers, and keeps only one contextual
 * interaction alive at a time. In Awake it subscribes to every ISushiCreator and ISushiDestructor
 * found in the scene and to each child IInteractionController. Each new sushi's DraggableSushi
 * events are hooked to OnSushiClicked and OnSushiDragged. When an interactor reports success,
 * every other cancellable child is told to cancel, and OnDestroy undoes the subscriptions.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualActionsManager : MonoBehaviour
    {
        //We want to avoid multiple competing quick times buttons.
        //Also, for any action, we can have competing interactions for the player.
        //Only one action at a time. Cancel the others when one of them succeeds.

        private IInteractionController[] interactors;
        /// <summary>
        /// Filled only from interactors that also implement ICancelWhenAnotherInteractionSucceeds,
        /// so a cancellable child that is not an IInteractionController is left out.
        /// </summary>
        private ICancelWhenAnotherInteractionSucceeds[] cancellables;
        private ISushiClickHandler[] clickHandlers;
        private ISushiDragHandler[] dragHandlers;
        private ISushiCreator[] sushiCreators;
        private ISushiDestructor[] sushiDestructors;
        /// <summary>
        /// Every DraggableSushi hooked in OnSushiCreated, so OnDestroy can unhook it.
        /// </summary>
        private List<DraggableSushi> registeredSushis = new List<DraggableSushi>();

        private void Awake()
        {
            clickHandlers = GetComponentsInChildren<ISushiClickHandler>();
            dragHandlers = GetComponentsInChildren<ISushiDragHandler>();
            // A scene-wide search, so creators that appear after Awake go unheard.
            sushiCreators = FindObjectsOfType<MonoBehaviour>().OfType<ISushiCreator>().ToArray();
            foreach(var sushiCreator in sushiCreators)
            {
                sushiCreator.OnSushiCreated += OnSushiCreated;
            }
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToArray();
            foreach(var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed += OnSushiDestroyed;
            }
            interactors = GetComponentsInChildren<IInteractionController>();
            foreach (var interactor in interactors)
                interactor.OnInteractionSuccess += OnInteractionSuccess;

            cancellables = interactors.OfType<ICancelWhenAnotherInteractionSucceeds>().ToArray();
        }

        private void OnSushiCreated(Sushi sushi)
        {
            // Expects a DraggableSushi among the sushi's children; its click-up and drag-start
            // events drive all dispatch here.
            var draggableSushi = sushi.GetComponentInChildren<DraggableSushi>();
            draggableSushi.m_ClickedUpTch += OnSushiClicked;
            draggableSushi.m_DraggedStartTch += OnSushiDragged;
            registeredSushis.Add(draggableSushi);
        }

        public void OnSushiDestroyed(Sushi sushi)
        {
            var draggableSushi = sushi.GetComponentInChildren<DraggableSushi>();
            // Unhooks the touch events, so touches on a removed sushi no longer reach the
            // handlers.
            Deregister(draggableSushi);
        }

        private void Deregister(DraggableSushi draggableSushi)
        {
            draggableSushi.m_ClickedUpTch -= OnSushiClicked;
            draggableSushi.m_DraggedStartTch -= OnSushiDragged;
        }

        private void OnSushiClicked(Touchable draggableSushi)
        {
            // A click that ends while more than one finger is down is ignored, so multi-touch
            // gestures don't start contextual actions.
            if (Input.touchCount > 1)
                return;

            // Finds the Sushi on the touchable's root, since the touched component may sit deeper
            // in the hierarchy.
            var sushi = draggableSushi.GetRoot().GetComponent<Sushi>();
            foreach (var clickHandler in clickHandlers)
            {
                clickHandler.OnSushiClick(sushi);
            }
        }

        private void OnSushiDragged(Touchable draggableSushi)
        {
            // Drags are not filtered by touch count, so every drag start reaches the handlers.
            var sushi = draggableSushi.GetRoot().GetComponent<Sushi>();
            foreach (var dragHandler in dragHandlers)
            {
                dragHandler.OnSushiDrag(sushi);
            }
        }

        private void OnInteractionSuccess(IInteractionController interactionThatSucceeded)
        {
            // Compared by reference: the interactor that succeeded keeps its state, and every
            // other cancellable cancels.
            foreach (var cancellable in cancellables.Where(c => c != interactionThatSucceeded))
                cancellable.CancelInteraction();
        }

        /// <summary>
        /// Cancels every cancellable, including any that just succeeded.
        /// </summary>
        public void Cancel()
        {
            foreach (var cancellable in cancellables)
                cancellable.CancelInteraction();
        }

        private void OnDestroy()
        {
            foreach(var registeredSushi in registeredSushis)
            {
                Deregister(registeredSushi);
            }

            foreach (var interactor in interactors)
                interactor.OnInteractionSuccess -= OnInteractionSuccess;
            foreach(var sushiCreator in sushiCreators)
            {
                sushiCreator.OnSushiCreated -= OnSushiCreated;
            }
            foreach(var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed -= OnSushiDestroyed;
            }
        }

        public delegate void InteractionEvent(IInteractionController interactionController);

        /// <summary>
        /// Implemented by children that raise OnInteractionSuccess when their action goes through.
        /// </summary>
        public interface IInteractionController
        {
            event InteractionEvent OnInteractionSuccess;
        }

        public interface ICancelWhenAnotherInteractionSucceeds
        {
            void CancelInteraction();
        }

        public interface ISushiClickHandler
        {
            void OnSushiClick(Sushi entity);
        }

        public interface ISushiDragHandler
        {
            void OnSushiDrag(Sushi entity);
        }
    }
}
