/*
 * Input tool for drawing a line from a FractionController to a Fractionable and linking them on
 * release. SelectObjects remembers the touched root. PointerDown resets the line colour and both
 * targets, and BeginDrag finds the controller under the root. Drag stretches and rotates the link
 * sprite from the controller to the pointer, turning it green over a valid target. EndDrag hides
 * the line and passes the Fractionable under the pointer, which may be null, to the controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.FractionTool;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerFractionableLinker : InputEventControllerMono
    {
        Vector3 startAnchor = Vector3.zero;
        [SerializeField] Fractionable fractionable;
        [SerializeField] FractionController fractionController;
        [SerializeField] SpriteRenderer link;
        /// <summary>
        /// Set by SelectObjects and kept across drags until the next selection.
        /// </summary>
        GameObject root;

        public override object[] SelectObjects(GameObject _root)
        {
            object[] args = new object[] { _root };
            root = _root;
            return args;
        }

        public override void PointerDown(PointerEventData _eventData, params object[] _args)
        {
            link.color = Color.black;
            fractionable = null;
            fractionController = null;
            base.PointerDown(_eventData, _args);
        }

        public override void BeginDrag(PointerEventData _eventData, params object[] _args)
        {
            if(root != null)
            {
                fractionController = root.GetComponentRecu<FractionController>();
            }
        }

        public override void Drag(PointerEventData _eventData, params object[] _args)
        {
            if(fractionController != null)
            {
                link.enabled = true;
                Vector3 start = fractionController.transform.position;
                // A RectTransform position is treated as screen space and converted; any other
                // transform is already in world space.
                if(fractionController.transform is RectTransform)
                {
                    start = Camera.main.ScreenToWorldPoint(fractionController.transform.position);
                }
                // Both ends share z = 1, so the direction vector is flat.
                start.z = 1;
                Vector3 end = Camera.main.ScreenToWorldPoint(_eventData.position);
                end.z = start.z;

                link.transform.position = start;
                Vector3 dir = end - start;
                // Atan2 measures from the x axis, while the sprite's length runs along its local y
                // axis, hence the quarter-turn offset. A pointer straight to the right gives 0 −
                // 90°, which points local y along +x.
                float ZAngle = Mathf.Atan2(dir.y, dir.x) - (0.5f * Mathf.PI);
                link.transform.rotation = Quaternion.Euler(0, 0, ZAngle * Mathf.Rad2Deg);
                // The height is divided by the world y scale so the drawn length matches the world
                // distance; the width stays 0.2.
                link.size = new Vector2(0.2f, dir.magnitude / link.transform.lossyScale.y);

                if(GetFractionable(_eventData) != null)
                {
                    link.color = Color.green;
                } else
                {
                    link.color = Color.black;
                }
            }
        }

        public override void EndDrag(PointerEventData _eventData, params object[] _args)
        {
            base.EndDrag(_eventData, _args);
            link.enabled = false;
            link.color = Color.black;

            // Released over nothing gives null, and that null is passed on to SetFractionable
            // unchanged.
            fractionable = GetFractionable(_eventData);
            if(fractionController != null)
            {
                fractionController.SetFractionable(fractionable);
            }

            // Both targets are cleared, so the next drag starts from a fresh lookup.
            fractionable = null;
            fractionController = null;
        }

        /// <summary>
        /// Follows the object hit by the pointer's current raycast to its
        /// InputEventTriggerHandlerMono, then looks for a Fractionable under that handler's Root.
        /// It returns null when there is no root, no controller, no hit, or no handler.
        /// </summary>
        Fractionable GetFractionable(PointerEventData _eventData)
        {
            Fractionable f = null;
            if(root != null && fractionController != null)
            {
                if(_eventData.pointerCurrentRaycast.gameObject)
                {
                    InputEventTriggerHandlerMono triggerHander = _eventData.pointerCurrentRaycast.gameObject.GetComponentRecu<InputEventTriggerHandlerMono>();
                    if(triggerHander != null)
                    {
                        f = triggerHander.Root.GetComponentRecu<Fractionable>();
                    }
                }
            }
            return f;
        }
    }
}
