/*
 * Casts a physics ray from the main camera through the pointer's screen position and reports at
 * most one hit, the nearest collider within 10000 units on any layer not named in ignoredLayers.
 * The hit is returned as a RaycastResult, so a pointer tool such as Rubber can query 3D colliders
 * through the same BaseRaycaster call it uses for other raycasters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools
{
    public class EraserPhysicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera => Camera.main;

        [SerializeField]
        private List<string> ignoredLayers = new List<string>();

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Ray ray = eventCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, 0));
            // Each ignored layer name sets its bit, then the mask is inverted so the ray tests
            // every other layer.
            int mask = 0;
            foreach (string ignoredLayer in ignoredLayers)
                mask |= 1 << LayerMask.NameToLayer(ignoredLayer);
            mask = ~mask;

            if (Physics.Raycast(ray, out var hit, 10000, mask))
            {
                var result = new RaycastResult
                {
                    gameObject = hit.collider.gameObject,
                    module = this,
                    distance = hit.distance,
                    worldPosition = hit.point,
                    worldNormal = hit.normal,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    sortingLayer = 0,
                    sortingOrder = 0
                };
                resultAppendList.Add(result);
            }
        }
    }
}
