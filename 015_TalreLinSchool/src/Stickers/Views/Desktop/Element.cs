using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Stickers.Views.Desktop
{
    /// <summary>
    /// An item that sits in a desktop container. Its Movable's drag is passed on as move events
    /// (the moves also go to the container, which tracks roll-in/out and drops), and a click that
    /// is not a drag is a tap.
    /// </summary>
    public class Element : MonoBehaviour, IPointerClickHandler
    {
        public event Action<Element> onTap;
        public event Action<Element, Vector3> onMoveBegin;
        public event Action<Element, Vector3> onMove;
        public event Action<Element, Vector3> onMoveEnd;

        [SerializeField] private Movable.Movable movable;

        public Movable.Movable Movable => movable ? movable : (movable = GetComponent<Movable.Movable>());

        /// <summary>The container that holds this element, null while it is in none.</summary>
        public Container Parent { get; internal set; }

        private void Awake()
        {
            Movable.MoveBegin += OnMovableMoveBegin;
            Movable.Move += OnMovableMove;
            Movable.MoveEnd += OnMovableMoveEnd;
        }

        private void OnMovableMoveBegin(Movable.Movable m, Vector3 p)
        {
            onMoveBegin?.Invoke(this, p);
            if (Parent) Parent.OnElementMoveBegin(this, p);
        }

        private void OnMovableMove(Movable.Movable m, Vector3 p)
        {
            onMove?.Invoke(this, p);
            if (Parent) Parent.OnElementMove(this, p);
        }

        private void OnMovableMoveEnd(Movable.Movable m, Vector3 p)
        {
            onMoveEnd?.Invoke(this, p);
            if (Parent) Parent.OnElementMoveEnd(this, p);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!Movable.Moving)
            {
                onTap?.Invoke(this);
            }
        }
    }
}
