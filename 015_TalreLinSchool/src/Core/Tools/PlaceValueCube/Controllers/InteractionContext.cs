/*
 * Keeps the interaction controllers under this object from running against each other. Start
 * gathers every IInteractionController among the children, subscribes to its start and end events
 * and marks it idle, then filters the same array into cancellable and modal subsets. When one
 * controller starts, any other cancellable one marked busy is cancelled and every other modal one
 * is blocked; when it ends, every other modal one is unblocked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
	public class InteractionContext : MonoBehaviour
	{
		private IInteractionController[] interactors;
		private ICancellableInteractionController[] cancellables;
		private IModalInteractionController[] modals;
		/// <summary>
		/// True while that controller is between its start and end events.
		/// </summary>
		private Dictionary<IInteractionController, bool> interactingMap = new Dictionary<IInteractionController, bool>();

		private void Start()
		{
			this.interactors = this.GetComponentsInChildren<IInteractionController>();
			foreach (var interactor in this.interactors)
			{
				interactor.OnInteractionStart += OnInteractionStart;
				interactor.OnInteractionEnd += OnInteractionEnd;

				this.interactingMap[interactor] = false;
			}

			cancellables = this.interactors.OfType<ICancellableInteractionController>().ToArray();
			modals = this.interactors.OfType<IModalInteractionController>().ToArray();
		}

		private void OnDestroy()
		{
			foreach (var interactor in this.interactors)
			{
				interactor.OnInteractionStart -= OnInteractionStart;
				interactor.OnInteractionEnd -= OnInteractionEnd;

				this.interactingMap.Remove(interactor);
			}
		}

		private void OnInteractionStart(IInteractionController interactor)
		{
			this.interactingMap[interactor] = true;

			// The map lookup cannot miss, because cancellables is filtered from interactors and
			// Start gives each interactor an entry; the starting controller is excluded so it
			// never cancels itself.
			var cancellableInteractors =
				from cancellable in cancellables
				where (cancellable != interactor) && interactingMap[cancellable]
				select cancellable;
			foreach (var cancellable in cancellableInteractors)
			{
				cancellable.CancelInteraction();
			}

			var modalInteractors =
				from modal in this.modals
				where modal != interactor
				select modal;

			foreach (var modal in modalInteractors)
			{
				modal.BlockInteraction();
			}
		}
		private void OnInteractionEnd(IInteractionController interactor)
		{
			this.interactingMap[interactor] = false;

			// Mirrors the blocking in OnInteractionStart, again skipping the controller that
			// raised the event.
			var modalInteractors =
				from modal in this.modals
				where modal != interactor
				select modal;

			foreach (var modal in modalInteractors)
			{
				modal.UnblockInteraction();
			}
		}
		
	}
}
