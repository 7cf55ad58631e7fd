using System.Collections.Generic;
using UnityEngine;
using VALROVIA.FractionTool;
using VALROVIA.InputEventSystem;
using System.Linq;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.FractionShape_Sandbox
{
    /// <summary>
    /// While a FractionController is dragged, keeps it attached to the nearest IFraction in the
    /// scene. At drag start it resets, finds the controller under the dragged GameObject and, if
    /// one is found, collects every MonoBehaviour in the scene that implements IFraction. Each drag
    /// step picks the closest of them by x/y distance and switches the controller only when the
    /// nearest one changes. Drag end clears both the controller and the list.
    /// </summary>
    public class FractionableControllerLinker : MonoBehaviour
    {
        [SerializeField] List<IFraction> fractionables = new List<IFraction>();
        [SerializeField] InputEventControllerMono inputEventHandler;
        [SerializeField] FractionController fractionController;
        

        void Start()
        {
            inputEventHandler.onBeginDrag += OnBeginDrag;
            inputEventHandler.onDrag += OnDrag;
            inputEventHandler.onEndDrag += OnEndDrag;
        }

        /// <summary>
        /// Expects args to hold exactly one GameObject. Otherwise the controller stays null after
        /// Reset and nothing is collected, so OnDrag does nothing.
        /// </summary>
        void Init(object[] _args)
        {
            if(_args.Length == 1 && _args[0] is GameObject)
            {
                var go = _args[0] as GameObject;
                fractionController = go.GetComponentRecu<FractionController>();
            }

            if(fractionController != null)
            {
                fractionables.Clear();
                // The scene is scanned once per drag start, not on every drag step.
                fractionables = FindObjectsOfType<MonoBehaviour>().OfType<IFraction>().ToList();
            }
        }

        /// <summary>
        /// Unity also calls a method with this name in the editor when the component is reset.
        /// </summary>
        void Reset()
        {
            fractionables.Clear();
            fractionController = null;
        }

        void OnBeginDrag(IInputEventController _input, PointerEventData _eventData, params object[] _args)
        {
            Reset();
            Init(_args);
        }

        void OnDrag(IInputEventController _input, PointerEventData _eventData, params object[] _args)
        {
            if(fractionController != null && fractionables.Count > 0)
            {
                RectTransform rtf = fractionController.GetComponent<RectTransform>();

                // The controller's position is treated as screen coordinates and converted to
                // world space. Z is zeroed here and on each candidate, so only x/y distance
                // counts.
                Vector3 pos = Camera.main.ScreenToWorldPoint(rtf.position);
                pos.z = 0;
                IFraction closestFractionable = null;
                float closestDistance = float.PositiveInfinity;
                for(int i = 0; i < fractionables.Count; i++)
                {
                    // Only MonoBehaviour entries have a transform to measure from; others are
                    // skipped.
                    if(fractionables[i] is MonoBehaviour)
                    {

                        Vector3 posFrac = (fractionables[i] as MonoBehaviour).transform.position;
                        posFrac.z = 0;

                        float distance = Vector3.Distance(pos, posFrac);
                        // The strict comparison keeps the earlier entry when two distances tie.
                        if(distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestFractionable = fractionables[i];
                        }
                    }
                }

                if(closestFractionable != null)
                {
                    // Skips SetFractionable when the nearest target is unchanged, so it is not
                    // called again on every drag step.
                    if(fractionController.Fractionable != closestFractionable)
                    {
                        fractionController.SetFractionable(closestFractionable);
                    }
                }
            }

        }

        void OnEndDrag(IInputEventController _input, PointerEventData _eventData, params object[] _args)
        {
            Reset();
        }
    }
}
