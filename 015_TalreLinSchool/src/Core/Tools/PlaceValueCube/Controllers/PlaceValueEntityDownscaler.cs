/*
 * Splits a clicked place-value cube into smaller cubes at a lower place. In Simple mode a click
 * splits at once, wrapped in start and end interaction events; in the contextual modes a click
 * opens a quick-time button that follows the cube on screen, and only a successful press splits
 * it, with ContextualChained opening another button for the new cubes when they can split again.
 * DownscaleEnumerable creates the new cubes through the entity manager, lays them out around the
 * old cube, starts their move, scale and colour animations, notifies child downscale handlers and
 * destroys the original. Running operations can be cancelled through CancelInteraction.
 */
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
	using Entity = Entity.PlaceValueCube;
	using CameraPerspective = TalreLin.CameraPerspective.Scripts.CameraPerspective;
	using QuickTimeButton = View.QuickTimeButton;

	public class PlaceValueEntityDownscaler : MonoBehaviour, PlaceValueEntityEventSystem.IPointerClickHandler, IInteractionController, ICancellableInteractionController, IPlaceValueEntityColorModeHandler
	{
		[Inject] private PlaceValueEntityManager.Settings cubeSettings = null;

		[Header("Dependencies")]
		[SerializeField] private PlaceValueEntityManager entityManager = null;
		[SerializeField] private PlaceValueEntityGrouper grouper = null;
		[SerializeField] private QuickTimeButton contextualButtonPrefab = null;
		[SerializeField] private Transform contextualButtonContainer = null;
		[SerializeField] private CameraPerspective perspectiveCamera = null;

		[Header("Parameters")]
		[SerializeField] private int placeDecrement = 1;
		[SerializeField] private int placeMin = 0;

		/// <summary>
		/// Whether the scale animation should be reversed based of the components coordinates or not.
		/// </summary>
		[SerializeField] private bool scaleAnimationReversed = false;

		/// <summary>
		/// Operations whose button is still running; their count decides when the start and end
		/// events fire.
		/// </summary>
		private readonly List<DownscaleOperation> operations = new List<DownscaleOperation>();

		[SerializeField] private Mode mode = Mode.Simple;

		public int PlaceDecrement { get => this.placeDecrement; set => this.placeDecrement = value; }
		public int PlaceMin { get => this.placeMin; set => this.placeMin = value; }

		public event InteractionEvent OnInteractionStart;
		public event InteractionEvent OnInteractionEnd;

		private IEnumerable<IPlaceValueEntityGroupDownscaleHandler> downscaleHandlers;

		private void Start()
		{
			this.downscaleHandlers = GetComponentsInChildren<IPlaceValueEntityGroupDownscaleHandler>();
		}

		private PlaceValueEntityColorMode colorMode;
		public void OnPlaceValueEntityColorModeChanged(PlaceValueEntityColorMode colorMode)
		{
			this.colorMode = colorMode;
		}

		public void OnPointerClick(Entity entity, PointerEventData eventData)
		{
			// Running operations are cancelled before the enabled check, so any click, even on a
			// disabled downscaler, closes open buttons.
			this.CancelInteraction();

			if (this.enabled == false)
			{
				return;
			}

			// A click on the first member of a group being dragged is ignored.
			if (grouper.DraggingGroups.Any(g => g.members[0] == entity))
			{
				return;
			}

			switch (this.mode)
			{
				case Mode.Simple:
					this.OnInteractionStart?.Invoke(this);
					this.Downscale(entity);
					this.OnInteractionEnd?.Invoke(this);
					break;

				case Mode.Contextual:
				case Mode.ContextualChained:
					// The cube must be able to drop a place and must not already belong to a
					// running operation.
					if (this.IsDownscalable(entity) && this.IsDownscaling(entity) == false)
					{
						StartCoroutine(this.StartDownscaleOperation(new PlaceValueEntityGroup(entity)));
					}

					break;
			}
		}

		private IEnumerator StartDownscaleOperation(PlaceValueEntityGroup group)
		{
			// The start event fires only for the first of overlapping operations and the end event
			// only when the last is removed. A chained operation is added synchronously by
			// StartCoroutine before its parent is removed, so the end event waits for the whole
			// chain.
			if ((this.operations.Count == 0) && (this.OnInteractionStart != null))
			{
				this.OnInteractionStart(this);
			}

			var button = Instantiate(this.contextualButtonPrefab, this.contextualButtonContainer);
			var operation = new DownscaleOperation(this, group, button, perspectiveCamera);
			this.operations.Add(operation);
			yield return operation.Operation();
			this.operations.Remove(operation);

			if ((this.operations.Count == 0) && (this.OnInteractionEnd != null))
			{
				this.OnInteractionEnd(this);
			}
		}

		public bool IsDownscaling(Entity entity)
		{
			return this.operations.Any(o => o.Contains(entity));
		}

		public bool IsDownscalable(Entity entity)
		{
			var place = entity.Place;
			var targetPlace = this.GetTargetPlace(entity);
			// For example, place 2 with a decrement of 1 and minimum 0 gives target 1, which is
			// lower, so the cube can split; place 0 clamps to 0 and cannot.
			return targetPlace < place;
		}

		public int GetTargetPlace(Entity entity)
		{
			var place = entity.Place;
			return Mathf.Clamp(place - this.placeDecrement, this.placeMin, place);
		}

		public void Downscale(Entity entity)
		{
			// The enumerable is lazy, so nothing is created, nor is the original destroyed, until
			// it is enumerated to the end.
			foreach (var _ in this.DownscaleEnumerable(entity)) { }
		}

		public IEnumerable<Entity> DownscaleEnumerable(Entity entity)
		{
			var firstPlace = entity.Place;
			var targetPlace = GetTargetPlace(entity);

			if (targetPlace < firstPlace)
			{
				var count = PlaceValueUtility.GetPow10(firstPlace - targetPlace);

				PlaceValueEntityManager.Settings.Cube settings = cubeSettings.GetSetting(firstPlace);
				PlaceValueEntityManager.Settings.Cube targetSettings = cubeSettings.GetSetting(targetPlace);

				Vector3 origin = entity.transform.position;
				// Integer ratio of the two places' scales per axis, divided by 10, times 4.5: a
				// source scale of 10 over a target of 1 gives 10/1/10 = 1, an offset of 4.5 on
				// that axis; truncation turns any ratio under 10 into 0.
				Vector3 offset = new Vector3(
					(int)settings.scale.x / (int)targetSettings.scale.x / 10,
					(int)settings.scale.y / (int)targetSettings.scale.y / 10,
					(int)settings.scale.z / (int)targetSettings.scale.z / 10
				) * 4.5f;


				var i = 0;
				var entityGroupBounds = PlaceValueLayoutUtility.GetCoordinates(count, targetPlace);

				// Coordinate sum of the last cube in the layout, used to run the delay wave
				// backwards when scaleAnimationReversed is set.
				var farCornerSum = entityGroupBounds.x + entityGroupBounds.y + entityGroupBounds.z;

				var entitiesCreated = entityManager.CreateEntities(targetPlace, count).ToArray();

				foreach (var newEntity in entitiesCreated)
				{
					// Pre-increment numbers the cubes from 1 to count, matching the index used for
					// the far corner above.
					var coordinates = PlaceValueLayoutUtility.GetCoordinates(++i, targetPlace);
					var animated = true;

					// origin is the center of the big cube
					var origin3 = origin - offset + PlaceValueLayoutUtility.GetPosition(coordinates, targetSettings.scale, Vector3.zero);// start position
					var target3 = origin - offset + PlaceValueLayoutUtility.GetPosition(coordinates, targetSettings.scale, targetSettings.spacing);// end position

					// animated is always true here, so each cube starts at its unspaced position
					// and slides out to its spaced one.
					newEntity.transform.position = animated ? origin3 : target3;

					if (animated)
					{
						// Each step in the coordinate sum adds 0.02 seconds, so cubes leave in a
						// wave from one corner; coordinates (1,2,0) wait 0.06 seconds, or
						// (farCornerSum minus 3) steps when reversed.
						var delay = newEntity.animation.targetDelay = scaleAnimationReversed ? (farCornerSum - (coordinates.x + coordinates.y + coordinates.z)) * 0.02f : (coordinates.x + coordinates.y + coordinates.z) * 0.02f;

						newEntity.animation.StartTarget(target3, delay, 0.02f, true);
						newEntity.animation.StartScale(delay);

						// color animation
						newEntity.animation.StartColor(this.colorMode == PlaceValueEntityColorMode.Color ? targetSettings.color : Color.white);
						// The cube first shows the source place's colour, then animates to the
						// target place's colour; outside Color mode both are white.
						newEntity.SetColor(this.colorMode == PlaceValueEntityColorMode.Color ? settings.color : Color.white);
					}

					yield return newEntity;
				}

				// Runs only after every new cube has been yielded; handlers see the original
				// before it is destroyed.
				foreach (var handler in this.downscaleHandlers)
				{
					handler.PlaceValueEntityGroupDownscaled(entity, entitiesCreated);
				}

				entityManager.DestroyEntity(entity);
			}
		}

		public void CancelInteraction()
		{
			// Cancels each running operation's button and detaches its cubes from their group.
			this.operations.ForEach(o => o.Cancel());
		}

		/// <summary>
		/// One contextual split in progress: its group of cubes and the quick-time button that
		/// confirms it.
		/// </summary>
		private class DownscaleOperation
		{
			private readonly PlaceValueEntityDownscaler downscaler;
			private readonly PlaceValueEntityGroup group;
			private readonly QuickTimeButton button;
			private readonly CameraPerspective perspectiveCamera;

			public DownscaleOperation(PlaceValueEntityDownscaler downscaler, PlaceValueEntityGroup group, QuickTimeButton button, CameraPerspective perspectiveCamera)
			{
				this.group = group;
				this.downscaler = downscaler;
				this.button = button;
				this.perspectiveCamera = perspectiveCamera;
			}

			public void Cancel()
			{
				this.button.Cancel();

				foreach (Entity entity in this.group.Members())
				{
					entity.group = null;
				}
			}

			public void UpdatePosition()
			{
				// Centres the button on the group's 2D bounds as seen from the camera, then
				// flattens z in world space and again in the button's local space.
				var bounds = PlaceValueLayoutUtility.CalculateBounds2D(group.Members(), group.place, perspectiveCamera.transform.position);
				var position = bounds.center;
				position.z = 0;

				button.gameObject.SetActive(true);
				button.transform.position = position;

				var localPosition = button.transform.localPosition;
				localPosition.z = 0;
				button.transform.localPosition = localPosition;
			}

			public IEnumerator Operation()
			{
				this.button.Launch();

				// Runs once per frame while the button is running, keeping it over the group.
				while (this.button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run)
				{
					this.UpdatePosition();
					yield return null;
				}

				if (this.button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Success)
				{
					// Downscale further if possible
					var entities = new List<Entity>();
					foreach (var entity in group.Members())
					{
						// AddRange enumerates each member's split to the end, so every member is
						// replaced, handled and destroyed here.
						entities.AddRange(downscaler.DownscaleEnumerable(entity));
					}

					// Only ContextualChained mode follows this path. If the first new
					// block can still be downscaled, the whole new group goes on to a further
					// operation.
					if (downscaler.mode == Mode.ContextualChained && downscaler.IsDownscalable(entities.First()))
					{
						downscaler.StartCoroutine(downscaler.StartDownscaleOperation(new PlaceValueEntityGroup(entities)));
					}
				}
			}

			public bool Contains(Entity entity)
			{
				return this.group.ContainsEntity(entity);
			}
		}
		public enum Mode
		{
			Simple,
			Contextual,
			ContextualChained
		}
	}
}
