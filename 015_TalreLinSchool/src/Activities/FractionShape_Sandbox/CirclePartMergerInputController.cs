/*
 * Turns on merging for the CirclePartFractionMerger of the dragged object while a drag from the
 * linked input controller is running, and turns it off when the drag ends. Start subscribes to the
 * begin and end drag events. The serialized merger field is overwritten at each begin drag and
 * cleared at end drag, so it only refers to the merger of the current drag.
 */
using UnityEngine;
using VALROVIA.FractionTool.Circle;
using VALROVIA.InputEventSystem;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.FractionShape_Sandbox
{
    public class CirclePartMergerInputController : MonoBehaviour
    {
        [SerializeField] private InputEventControllerMono inputEventHandler;
        [SerializeField] private CirclePartFractionMerger circlePartMerger;

        void Start()
        {
            inputEventHandler.onBeginDrag += OnBeginDrag;
            inputEventHandler.onEndDrag += OnEndDrag;
        }

        void OnBeginDrag(IInputEventController _input, PointerEventData _eventData, params object[] _args)
        {
            // When args is null, both handlers do nothing and leave the field as it was.
            if(_args != null)
            {
                // Clearing first means a merger from an earlier drag is not re-enabled when the
                // new args hold no GameObject or no merger.
                circlePartMerger = null;

                if(_args.Length == 1 && _args[0] is GameObject)
                {
                    var root = _args[0] as GameObject;
                    circlePartMerger = root.GetComponentRecu<CirclePartFractionMerger>();
                }

                if(circlePartMerger != null)
                {
                    circlePartMerger.mergeEnabled = true;
                }
            }
        }

        void OnEndDrag(IInputEventController _input, PointerEventData _eventData, params object[] _args)
        {
            if(_args != null)
            {
                if(circlePartMerger != null)
                {
                    // The merger is disabled before the reference is dropped, so it does not stay
                    // enabled after the drag.
                    circlePartMerger.mergeEnabled = false;
                }
                circlePartMerger = null;
            }
        }
    }
}
