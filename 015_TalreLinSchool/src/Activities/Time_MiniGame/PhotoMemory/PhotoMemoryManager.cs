/*
 * Drives the photo-memory part of the time mini-game. Each frame it reads the simulated clock,
 * collects the album's selected, uncaptured memories whose window accepts that time, and points
 * the photo camera at the first one. Start runs first: it initializes and localizes the album,
 * finds each memory's target object by name, and clears the selection and capture flags. Listeners
 * get PhotoMemoryDisabled and PhotoMemoryEnabled only when the current memory changes. The camera
 * target is cleared when no memory applies.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_MiniGame.View.Photo;
using TalreLin.School.Core;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.PhotoMemory {
	public class PhotoMemoryManager : MonoBehaviour {
		// Handy events when customized UI needs to be activated
		public System.Action<PhotoMemory> PhotoMemoryEnabled;
		public System.Action<PhotoMemory> PhotoMemoryDisabled;

		[Header("Dependencies")]
		[SerializeField]
		DateTimeManager dateTimeManager;

		[SerializeField]
		PhotoCameraViewManager photoCameraManager;

		[Header("Parameters")]
		[SerializeField]
		PhotoMemoryAlbum photoMemoryAlbum;

		PhotoMemory currentMemory;
		readonly List<PhotoMemory> happeningMemories = new List<PhotoMemory>();
		/// <summary>
		/// Filled once in Start; memories whose target object was not found have no entry, so
		/// Update gives them no camera target.
		/// </summary>
		readonly Dictionary<PhotoMemory, Transform> targetMap = new Dictionary<PhotoMemory, Transform>();

		public void Start() {
			photoMemoryAlbum.Initialize();
			photoMemoryAlbum.Localize();

			foreach (var chapter in photoMemoryAlbum.chapters) {
				foreach (var memory in chapter.memories) {
					if (memory.TargetDefined) {
						GameObject obj = GameObject.Find(memory.targetObjectName);

						if (obj)
							targetMap[memory] = obj.transform;
						else
							Debug.Log("Target with name '" + memory.targetObjectName + "' for memory '" + memory.name + "' not found");
					}

					memory.selected = false;
					memory.captured = false;
				}
			}
		}

		public PhotoMemoryAlbum PhotoMemoryAlbum { get { return photoMemoryAlbum; } }

		public void Update() {
			var currentTime = dateTimeManager.GetDateTime();
			happeningMemories.Clear();

			foreach (var chapter in photoMemoryAlbum.chapters) {
				foreach (var memory in chapter.memories) {
					if (memory.setDateTimeFromStart) {
						// The clock jumps to this memory's start once, and the jump also stops
						// ticking briefly. Memories later in the same pass are tested against the
						// new time.
						dateTimeManager.SetDateTime(memory.GetStartDateTime());
						currentTime = dateTimeManager.GetDateTime();
						memory.setDateTimeFromStart = false;
					} else if (memory.getDateTimeFromCurrentTime) {
						memory.getDateTimeFromCurrentTime = false;
					}

					if (memory.selected && !memory.captured && memory.DateTimeAccepted(currentTime))
						happeningMemories.Add(memory);
				}
			}

			// A memory is happening ?
			if (happeningMemories.Count > 0) {
				// Disable last memory if exists
				if (currentMemory != happeningMemories[0]) {
					if (PhotoMemoryDisabled != null && currentMemory != null)
						PhotoMemoryDisabled(currentMemory);

					currentMemory = happeningMemories[0];

					if (PhotoMemoryEnabled != null)
						PhotoMemoryEnabled(currentMemory);
				}

				// Specified transform target
				if (currentMemory.TargetDefined) {
					Transform target;
					targetMap.TryGetValue(currentMemory, out target);
					photoCameraManager.SetTarget(target, currentMemory.locationBounds, currentMemory.locationOffset);
				}
				// Specified coordinates
				else {
					// With no named target, this component's own transform is moved to the
					// memory's location and used as the camera target.
					transform.position = currentMemory.location;
					photoCameraManager.SetTarget(transform, currentMemory.locationBounds, currentMemory.locationOffset);
				}
			}
			// No Memory happening
			else {
				if (PhotoMemoryDisabled != null && currentMemory != null)
					PhotoMemoryDisabled(currentMemory);

				// Clearing currentMemory keeps the disabled event from repeating on later frames.
				currentMemory = null;
				photoCameraManager.SetTarget(null, Vector2.zero, Vector3.zero);
			}
		}
	}
}
