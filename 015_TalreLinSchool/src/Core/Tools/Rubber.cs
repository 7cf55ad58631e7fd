/*
 * Turns a held left mouse button into an eraser stroke: each frame it samples points along the
 * pointer's path, runs every registered raycaster at each point and raises onPickGameObject for
 * each object hit, leaving the removal to subscribers. Raycasters join and leave through
 * RegisterRaycaster and UnRegisterRaycaster, and IsActive shows or hides the whole object, raising
 * onActivationChange when the state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools
{
    public class Rubber: MonoBehaviour
    {
        /// <summary>
        /// Spacing, in screen pixels, between samples along a drag; a smaller value means more
        /// raycasts per frame.
        /// </summary>
        [SerializeField]
        private float raycastDistanceTreshold = 1f;

        [SerializeField]
        private Canvas canvas;

        public event Action<GameObject> onPickGameObject;
        public event Action<bool> onActivationChange;

        private List<BaseRaycaster> raycasters = new List<BaseRaycaster>();
        
        /// <summary>
        /// Shared scratch list, cleared before each raycaster call so one list serves every sample.
        /// </summary>
        private List<RaycastResult> targets = new List<RaycastResult>();
        private Vector3 lastPosition = Vector3.zero;

        public bool IsActive
        {
            get => gameObject.activeInHierarchy;
            set => Activate(value);
        }

        private void Awake()
        {
            canvas.worldCamera = Camera.main;
        }

        public void RegisterRaycaster(BaseRaycaster raycaster)
        {
            if (!raycasters.Contains(raycaster))
            {
                raycasters.Add(raycaster);
            }
        }

        public void UnRegisterRaycaster(BaseRaycaster raycaster)
        {
            if (raycasters.Contains(raycaster))
            {
                raycasters.Remove(raycaster);
            }
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                lastPosition = Input.mousePosition;
                Erase(lastPosition);
            }

            if (Input.GetMouseButton(0))
            {
                float distance = Vector3.Distance(Input.mousePosition, lastPosition);
                Vector3 direction = (Input.mousePosition - lastPosition).normalized;

                // Samples sit at offsets 0, t, 2t and so on from the last position: a 5 pixel move
                // with threshold 1 gives 5 samples, and the current point becomes offset 0 of the
                // next frame. On the press frame the distance is 0, so the press point is sampled
                // once more.
                var iterationRange = Mathf.Max(1, Mathf.CeilToInt(distance / raycastDistanceTreshold));
                for (int i = 0; i < iterationRange; i++)
                {
                    var position = lastPosition + direction * (i * raycastDistanceTreshold);
                    Erase(position);
                }

                lastPosition = Input.mousePosition;
            }
        }

        private void Erase(Vector3 position)
        {
            var pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = position;

            foreach (var raycaster in raycasters)
            {
                targets.Clear();

                raycaster.Raycast(pointerData, targets);
                foreach (var target in targets)
                {
                    onPickGameObject?.Invoke(target.gameObject);
                }
            }
        }

        private void Activate(bool active)
        {
            // Compares with activeInHierarchy, so the event fires only when the requested state
            // differs from what the hierarchy reports.
            if (active != IsActive)
            {
                gameObject.SetActive(active);
                onActivationChange?.Invoke(active);
            }
        }
    }
}
