using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace VALROVIA.InputEventSystem
{
    /// <summary>
    /// Listens to the input event system and calls DropedInArea when a drag of a selected tool ends
    /// with the pointer over the area; the dropped object is the first object the tool picked.
    /// </summary>
    public abstract class InputEventDropArea : MonoBehaviour, IInputEventSystemListener
    {
        IInputEventSystem manager;

        [Inject]
        public virtual void Register(IInputEventSystem _manager)
        {
            manager = _manager;
            manager.AddInputEventListener(this);
        }

        public virtual void Unregister(IInputEventSystem _manager)
        {
            _manager.RemoveInputEventListener(this);
            manager = null;
        }

        public void ReceiveEvent(IInputEventController _eventHandler, PointerEventData _pointerData, object[] _args, InputEventType _eventType)
        {
            if (_eventType != InputEventType.END_DRAG || _args == null || _args.Length == 0 || !Contains(_pointerData.position))
                return;
            GameObject droped = _args[0] as GameObject ?? (_args[0] as Component)?.gameObject;
            DropedInArea(_eventHandler, droped);
        }

        protected abstract bool Contains(Vector2 _screenPosition);

        protected abstract void DropedInArea(IInputEventController _eventHandler, GameObject _gameobjectDroped);

        protected virtual void OnDestroy()
        {
            if (manager != null)
                Unregister(manager);
        }
    }

    /// <summary>
    /// Drop area given by the 2D collider on the same object.
    /// </summary>
    public abstract class InputEventCollider2DDropArea : InputEventDropArea
    {
        protected override bool Contains(Vector2 _screenPosition)
        {
            Collider2D area = GetComponent<Collider2D>();
            return area != null && area.OverlapPoint(Camera.main.ScreenToWorldPoint(_screenPosition));
        }
    }

    /// <summary>
    /// Drop area given by the UI rectangle of the object.
    /// </summary>
    public abstract class InputEventRectTransformDropArea : InputEventDropArea
    {
        protected override bool Contains(Vector2 _screenPosition)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, _screenPosition);
        }
    }
}
