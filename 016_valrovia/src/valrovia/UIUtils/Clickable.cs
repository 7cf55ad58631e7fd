/*
 * Turns pointer clicks into a serialized UnityEvent, gated by isClickable. The 2D and 3D variants
 * differ only in which box collider Unity requires and which marker interface they carry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace VALROVIA.UIUtils
{
    [RequireComponent(typeof(BoxCollider))]
    public class Clickable3D : ClickableBase, Interaction3D
    {
    }
    [RequireComponent(typeof(BoxCollider2D))]
    public class Clickable2D : ClickableBase, Interaction2D
    {
    }
    public abstract class ClickableBase : InteractionBase, IPointerClickHandler
    {

        [SerializeField]
        protected UnityEvent _OnClicked;
        /// <summary>
        /// Forwards to the UnityEvent's runtime listeners, so code subscribers fire alongside
        /// listeners set in the inspector.
        /// </summary>
        public event UnityAction OnClicked
        {
            add => _OnClicked.AddListener(value);
            remove => _OnClicked.RemoveListener(value);
        }
        public bool isClickable = true;
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isClickable)
            {
                _OnClicked.Invoke();
            }
        }
    }
}
