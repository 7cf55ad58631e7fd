/*
 * Trash widget that fires OnSuccess after the pointer has been held on it for holdDuration
 * seconds, shrinking while held. It also reports whether a dragged object's bounds overlap its
 * area. The bounds are computed once in Start from the RectTransform's world corners, so later
 * moves or resizes of the widget are not reflected. Releasing the pointer cancels the hold and
 * restores the scale; Play resets the scale and plays the particles.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueEntityDestroyerView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
        [SerializeField]
        private ParticleSystem particles;
        [SerializeField]
        private float holdDuration = 2.0f;
        
        public Action OnSuccess;
        private Bounds bounds;
        private float elapsed;
        private bool down;

        private void Start() {
            CalculateBounds();
        }

        private void CalculateBounds() {
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners[3]
            // and corners[1] are bottom-right and top-left. The x extent therefore comes out
            // negative, which the Abs calls below correct.
            bounds.SetMinMax(corners[3], corners[1]);
            Vector3 extents = bounds.extents;
            extents.x = Mathf.Abs(extents.x);
            extents.y = Mathf.Abs(extents.y);
            // A large z extent makes the box effectively unbounded in depth, so in practice only x
            // and y decide an overlap.
            extents.z = 100.0f;
            bounds.extents = extents;
        }
        
        private void Update() {
            if (down) {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / holdDuration);
                // The scale shrinks linearly from 1 to 0.5 over the hold. For example, with
                // holdDuration 2, after 1 s t is 0.5 and s is 0.75.
                float s = 0.5f + 0.5f * (1.0f - t);
                transform.localScale = new Vector3(s, s, s);
                // Clamp01 yields exactly 1 once elapsed reaches holdDuration, so this fires once
                // per press. Clearing down stops further increments, and the scale stays at 0.5
                // until pointer up or Play.
                if (t == 1.0f) {
                    down = false;
                    elapsed = 0.0f;
                    OnSuccess?.Invoke();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            down = true;
        }
        
        public void OnPointerUp(PointerEventData eventData) {
            down = false;
            elapsed = 0.0f;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Moves the candidate onto this box's z plane so a depth difference cannot prevent the
        /// overlap. Bounds is a struct, so the caller's value is unchanged.
        /// </summary>
        public bool Intersects2D(Bounds candidate) {
            Vector3 c = candidate.center;
            c.z = bounds.center.z;
            candidate.center = c;
            return bounds.Intersects(candidate);
        }

        public void Play() {
            transform.localScale = Vector3.one;
            particles.Play();
        }
    }
}
