/*
 * Draws a UI tick at the left edge of each place-value rail spawner. When the rail raises
 * onInitialized, Setup builds one graduation per spawner and puts the line at the camera's
 * ground-level projection. LateUpdate then moves and scales each tick every frame. World points
 * reach the canvas through worldToUISpace.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueUIGraduation : MonoBehaviour
    {
        [SerializeField] private Canvas    canvas;
        [SerializeField] private Camera    cam;
        [SerializeField] private PlaceValueRail placeValueRail;
        [SerializeField] private RectTransform prefab;
        [SerializeField] private List<RectTransform> graduations;
        [SerializeField] private RectTransform line;
        [SerializeField] private GameObject rootGraduation;

        void Awake()
        {
            // Subscribing in Awake catches the rail's initialization even if it happens before
            // this object's Start.
            placeValueRail.onInitialized += Setup;
        }

        void Setup()
        {
            rootGraduation.ClearAllChild();
            // Setup can run again on later onInitialized raises. Clearing keeps graduations[i]
            // matched to Spawners[i].
            graduations.Clear();

            for (int i = 0; i < placeValueRail.Spawners.Count; i++)
            {
                RectTransform graduation = Instantiate(prefab);
                graduation.gameObject.layer = LayerMask.NameToLayer("PlaceValue");
                graduation.transform.SetParent(rootGraduation.transform);
                graduation.transform.localScale = Vector3.one;
                graduations.Add(graduation);
            }

            var cameraPosition = cam.transform.position;
            // Setting y to 0 projects the camera onto the ground plane, so the line marks the
            // point under the camera.
            cameraPosition.y = 0;
            var pos = worldToUISpace(cam, canvas, cameraPosition);
            line.transform.position = pos;
        }

        void LateUpdate()
        {
            // Indexes graduations by spawner count, so it needs Setup to have run for the current
            // set of spawners.
            for (int i = 0; i < placeValueRail.Spawners.Count; i++)
            {
                Transform graduation = graduations[i];
                Vector3 spawnerPos = placeValueRail.Spawners[i].transform.position;
                // Shifts to the spawner's left edge, half its world width. Size 2 with
                // lossyScale.x 0.5 moves it 0.5 units left.
                spawnerPos.x -= placeValueRail.Spawners[i].Size * 0.5f * placeValueRail.Spawners[i].transform.lossyScale.x;
                graduation.position = worldToUISpace(cam, canvas, spawnerPos);

                float scale = 1f;
                // Clamped to the range 0 to 1: lossyScale.x 0.5 times ScaleCam 3 gives 1.5, which
                // becomes 1, so ticks never grow past prefab size.
                scale = Mathf.Max(0, Mathf.Min(1, placeValueRail.Spawners[i].transform.lossyScale.x * placeValueRail.Spawners[i].ScaleCam));

                graduation.localScale = Vector3.one * scale;
            }
        }

        /// <summary>
        /// Goes from world to screen point, then to the canvas's local space using the canvas's own
        /// camera, then back to a world position on the canvas.
        /// </summary>
        public Vector3 worldToUISpace(Camera _camera, Canvas _parentCanvas, Vector3 _worldPos)
        {
            //Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
            Vector3 screenPos = _camera.WorldToScreenPoint(_worldPos);
            Vector2 movePos;

            //Convert the screenpoint to ui rectangle local point
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentCanvas.transform as RectTransform, screenPos, _parentCanvas.worldCamera, out movePos);
            //Convert the local point to world point
            return _parentCanvas.transform.TransformPoint(movePos);
        }

        private void OnDestroy()
        {
            // The rail may be destroyed first; Unity's null check then skips the unsubscribe.
            if (placeValueRail != null)
            {
                placeValueRail.onInitialized -= Setup;
            }
        }
    }
}
