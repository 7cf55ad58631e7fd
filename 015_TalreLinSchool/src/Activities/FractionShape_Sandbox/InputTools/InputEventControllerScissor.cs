/*
 * An input tool that cuts a circle into unit fractions on a double tap. PointerDown counts presses
 * and Update resets the count once treshold seconds pass without a press, so only a second press
 * inside that window calls the base handler and cuts. CutCircle replaces the circle with one
 * 1/denominator part per slice and gives each part the circle's size, sprite and config. It
 * animates the parts apart, destroys the original and reports the new parts through
 * onCirclePartsCreated.
 */
using TalreLin.School.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using VALROVIA.Core.Math;
using VALROVIA.FractionTool.Circle;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerScissor : InputEventControllerMono
    {
        [Inject]
        private DiContainer factory = null;

        [SerializeField]
        private CirclePartFraction circlePartPrefab = null;

        /// <summary>
        /// The longest gap, in seconds, allowed between the two presses of a double tap.
        /// </summary>
        [SerializeField]
        private float treshold = 0.25f;

        private float timestamp;
        /// <summary>
        /// Counts presses since the last reset. Only the value 2 triggers a cut, so a third quick
        /// press does nothing.
        /// </summary>
        public int touchCount;

        public event Action<List<CirclePartFraction>> onCirclePartsCreated;

        private CircleFractionable GetCircle(params object[] _args)
        {
            CircleFractionable returned = null;
            if (_args != null && _args.Length == 1 && _args[0] is CircleFractionable)
            {
                returned = _args[0] as CircleFractionable;
            }
            return returned;
        }

        public override object[] SelectObjects(GameObject _root)
        {
            object[] returned = null;

            // Searches the hit object and its children for a circle; null means the tool ignores
            // this hit.
            CircleFractionable Circle = _root.GetComponentRecu<CircleFractionable>();
            if (Circle != null)
            {
                returned = new object[1];
                returned[0] = Circle;
            }
            return returned;
        }

        public override void PointerDown(PointerEventData _eventData, params object[] _args)
        {
            timestamp = Time.time;
            touchCount++;
            if (touchCount == 2)
            {
                // The base handler is called only on the cutting press, not on the first one.
                base.PointerDown(_eventData, _args);

                CircleFractionable circle = GetCircle(_args);
                if (circle != null)
                {
                    CutCircle(circle);
                }
            }
        }

        private void Update()
        {
            if (touchCount > 0 && Time.time - timestamp > treshold)
            {
                touchCount = 0;
            }
        }

        private void CutCircle(CircleFractionable _circle)
        {
            int denominator = _circle.Denominator;
            // A circle with a denominator of 1 or less is left as it is.
            if (denominator > 1)
            {
                Transform parent = _circle.gameObject.transform.parent;
                float sliceAngle = 360f / denominator;

                List<CirclePartFraction> cirlceList = new List<CirclePartFraction>();
                for (int i = 0; i < denominator; i++)
                {
                    CirclePartFraction instance = factory.InstantiatePrefab(circlePartPrefab.gameObject).GetComponent<CirclePartFraction>();

                    // Each part is one slice of the original, so a circle with denominator 4
                    // yields four parts of 1/4.
                    instance.SetFractionAndCircle(_numerator: 1, _denominator: _circle.Denominator, _refreshCircle: false);
                    instance.transform.SetParent(parent);

                    instance.CirclePart.SetDiameter(_circle.Diameter);
                    instance.CirclePart.SetSliceAngle(sliceAngle);

                    // Parts start at -90 degrees and step by the slice angle; with denominator 4
                    // the angles are -90, 0, 90 and 180.
                    float angle = sliceAngle * i - 90;
                    instance.CirclePart.SetRotateAngle(angle);

                    Vector3 start = _circle.transform.position;
                    Vector3 end = start;

                    // The end point lies one world unit from the center, toward the middle of the
                    // slice. For denominator 4, part 0 uses -135, which is negated to 135 degrees
                    // and gives an offset of about (-0.71, 0.71).
                    angle -= sliceAngle * 0.5f;
                    end.x += Mathf.Cos(-angle * Mathf.Deg2Rad);
                    end.y += Mathf.Sin(-angle * Mathf.Deg2Rad);
                    instance.transform.position = start;

                    instance.CirclePart.SetSprite(_circle.circleSprite);

                    // The circle's config is copied to each part's merger, which is skipped if
                    // either component is absent.
                    var circleConfigure = _circle.gameObject.GetComponentRecu<CircleFractionConfigurator>();
                    var circlePartMerger = instance.gameObject.GetComponentRecu<CirclePartFractionMerger>();
                    if(circlePartMerger != null && circleConfigure != null)
                    {
                        circlePartMerger.circleConfig = circleConfigure.circleConfig;
                    }

                    // The move coroutine runs on the part, so it keeps going after the original
                    // circle is destroyed below.
                    instance.StartCoroutine(AnimationUtils.Move(instance.transform, start, end, 0.5f, VALROVIA.Core.Math.Ease.CircOut));

                    cirlceList.Add(instance);
                }
                // The original is destroyed only after all parts exist, and then listeners receive
                // the full list.
                GameObject.Destroy(_circle.gameObject);

                if (onCirclePartsCreated != null)
                {
                    onCirclePartsCreated(cirlceList);
                }
            }
        }
    }
}
