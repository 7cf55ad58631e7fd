/*
 * Makes an element with an EventTrigger work as a tap target while still letting its parent
 * ScrollRect scroll. The pointer-down and pointer-up entries share a click flag through a closure.
 * The begin-drag, drag and end-drag entries pass their event data on to the parent ScrollRect,
 * because an EventTrigger handles those events itself and the list would not scroll otherwise. A
 * drag clears the flag, so a press that turns into a scroll does not fire OnClick.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public static class EventTriggerExtension
    {
        public static void MakeScrollableButtonInScrollRect(this EventTrigger trigger, ScrollRect parentScroll, Func<bool> OnClickCondition ,Action OnClick)
        {
            // Captured by the entries below, with one flag per call, so each trigger set up here
            // has its own.
            bool encapsulatedClicked = false;
            // The condition is evaluated only once, at setup. When it is false, or OnClick is
            // null, no click entries are added, but the drag forwarding below is still installed.
            if (OnClickCondition())
            {
                if (OnClick != null)
                {
                    var onPointerDownHandler = new EventTrigger.Entry()
                    {
                        eventID = EventTriggerType.PointerDown,
                    };
                    onPointerDownHandler.callback.AddListener((data) =>
                    {
                        encapsulatedClicked = true;
                    });
                    trigger.triggers.Add(onPointerDownHandler);

                    var onPointerUpHandler = new EventTrigger.Entry()
                    {
                        eventID = EventTriggerType.PointerUp,
                    };
                    onPointerUpHandler.callback.AddListener((data) =>
                    {
                        // Fires only if no Drag event arrived since the press. A press followed by
                        // a drag and a release does not click.
                        if (encapsulatedClicked)
                        {
                            OnClick();
                        }
                    });
                    trigger.triggers.Add(onPointerUpHandler);
                }
            }
            {
                EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
                beginDragEntry.eventID = EventTriggerType.BeginDrag;
                beginDragEntry.callback.AddListener((data) =>
                {
                    // ExecuteEvents.Execute sends the event straight to the ScrollRect's
                    // IBeginDragHandler, so the scroll starts from this press.
                    ExecuteEvents.Execute<IBeginDragHandler>(parentScroll.gameObject, data,
                        (handler, b) =>
                        {
                            handler.OnBeginDrag(ExecuteEvents.ValidateEventData<PointerEventData>(b));
                        });
                });
                trigger.triggers.Add(beginDragEntry);
            }
            {
                var dragEntry = new EventTrigger.Entry()
                {
                    eventID = EventTriggerType.Drag,
                };
                dragEntry.callback.AddListener(( data) =>
                {
                    // Any drag movement cancels the pending click before the drag is passed on.
                    encapsulatedClicked = false;
                    ExecuteEvents.Execute<IDragHandler>(parentScroll.gameObject, data, (handler, b) =>
                    {
                        handler.OnDrag(ExecuteEvents.ValidateEventData<PointerEventData>(b));
                    });
                });
                trigger.triggers.Add(dragEntry);
            }
            {
                EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
                endDragEntry.eventID = EventTriggerType.EndDrag;
                endDragEntry.callback.AddListener((data) =>
                {
                    ExecuteEvents.Execute<IEndDragHandler>(parentScroll.gameObject, data, (handler, b) =>
                    {
                        handler.OnEndDrag(ExecuteEvents.ValidateEventData<PointerEventData>(b));
                    });
                });
                trigger.triggers.Add(endDragEntry);
            }
        }
    }
}
