/*
 * Makes sure the scene has a 3D and a 2D physics raycaster for pointer events, adding any missing
 * one to the main camera, and sets both to ignore the named layers.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableRaycasterManager
    {
        private int GetMaskLayer(params string[] ignoredLayers)
        {
            var maskLayer = 0;
            foreach (var layerName in ignoredLayers)
            {
                maskLayer |= (1 << LayerMask.NameToLayer(layerName));
            }
            // Inverting turns the ignored-layer bits into a mask of every other layer; with no
            // names given, all layers are hit.
            maskLayer = ~maskLayer;
            return maskLayer;
        }

        public void InitializeRaycasters(params string[] ignoredLayers)
        {
            // The exact-type match skips subclasses, so a derived raycaster does not count and a
            // plain one gets added.
            var physics3dCaster = Object.FindObjectsOfType<PhysicsRaycaster>().FirstOrDefault(t => t.GetType() == typeof(PhysicsRaycaster));
            var physics2dCaster = Object.FindObjectsOfType<Physics2DRaycaster>().FirstOrDefault(t => t.GetType() == typeof(Physics2DRaycaster));

            if (physics3dCaster == null)
            {
                physics3dCaster = Camera.main.gameObject.AddComponent<PhysicsRaycaster>();
            }
            if (physics2dCaster == null)
            {
                physics2dCaster = Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
            }

            var mask = GetMaskLayer(ignoredLayers);

            physics3dCaster.eventMask = mask;
            physics2dCaster.eventMask = mask;
        }
    }
}
