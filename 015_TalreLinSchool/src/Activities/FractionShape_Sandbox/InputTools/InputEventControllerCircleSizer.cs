/*
 * Input tool that resizes a CircleFractionable by dragging. The diameter changes by how much the
 * pointer's distance from the circle's center has grown or shrunk since the drag began, scaled by
 * scaleFactor and optionally snapped to steps. SelectObjects packs the circle found under the
 * touched root into the args, and BeginDrag and Drag read it back through GetCircle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.FractionTool.Circle;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerCircleSizer : InputEventControllerMono
    {
        public float scaleFactor = 1f;
        /// <summary>
        /// When positive, the diameter change is snapped to whole multiples of this value; zero or
        /// less means no snapping.
        /// </summary>
        [SerializeField] float treshold;

        CircleFractionable GetCircle(params object[] _args)
        {
            CircleFractionable circle = null;
            if(_args != null && _args.Length == 1 && _args[0] is CircleFractionable)
            {
                circle = _args[0] as CircleFractionable;
            }
            return circle;
        }

        /// <summary>
        /// Returns null when the root has no circle.
        /// </summary>
        public override object[] SelectObjects(GameObject _root)
        {
            object[] args = null;
            CircleFractionable circle = _root.GetComponentRecu<CircleFractionable>();
            if(circle != null)
            {
                args = new object[] { circle };
            }
            return args;
        }

        /// <summary>
        /// Captured by BeginDrag and read by every later Drag, so each step is measured against the
        /// drag's start, not the previous step.
        /// </summary>
        Vector3 startAncor = Vector3.zero;
        float startDiameter;
        float startLenght;

        public override void BeginDrag(PointerEventData _eventData, params object[] _args)
        {
            base.BeginDrag(_eventData, _args);
            CircleFractionable circle = GetCircle(_args);
            if(circle != null)
            {
                startAncor = Camera.main.ScreenToWorldPoint(_eventData.position) - circle.transform.position;
                startAncor.z = 0;
                startDiameter = circle.Diameter;
                startLenght = Vector3.Magnitude(startAncor);
            }
        }

        public override void Drag(PointerEventData _eventData, params object[] _args)
        {
            CircleFractionable circle = GetCircle(_args);
            if(circle != null)
            {
                Vector3 ancor = Camera.main.ScreenToWorldPoint(_eventData.position) - circle.transform.position;
                ancor.z = 0;

                // Example: start distance 2, current distance 3.1, scaleFactor 1 gives an offset
                // of 1.1. With treshold 0.4 that is 2.75 steps, rounded to 3, so the offset is
                // 1.2.
                float offsetDiameter = (Vector3.Magnitude(ancor) - startLenght) * scaleFactor;

                if(treshold > 0f)
                {
                    int offsetDiameterMN = Mathf.RoundToInt(offsetDiameter / treshold);
                    offsetDiameter = treshold * offsetDiameterMN;
                }

                float diameter = startDiameter + offsetDiameter;
                circle.SetDiameter(diameter);
            }

        }
    }
}
