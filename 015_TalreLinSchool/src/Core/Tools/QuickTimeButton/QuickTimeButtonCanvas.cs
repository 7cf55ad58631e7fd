using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Utilities.QuickTimeButton
{
    public enum QuickTimeState
    {
        None,
        Run,
        Success,
        Fail,
        Cancel
    }

    /// <summary>
    /// A contextual button that runs for a limited time once launched: it ends in Success when the
    /// user confirms it, in Fail when the time runs out, or in Cancel. Callers poll State while Run.
    /// </summary>
    public class QuickTimeButtonCanvas : MonoBehaviour
    {
        [SerializeField] private float duration = 3f;

        private float timeLeft;

        public QuickTimeState State { get; private set; }

        public virtual void Launch()
        {
            timeLeft = duration;
            State = QuickTimeState.Run;
        }

        public void Success()
        {
            End(QuickTimeState.Success);
        }

        public void Cancel()
        {
            End(QuickTimeState.Cancel);
        }

        protected virtual void Update()
        {
            if (State != QuickTimeState.Run) return;
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f) End(QuickTimeState.Fail);
        }

        private void End(QuickTimeState state)
        {
            if (State != QuickTimeState.Run) return;
            State = state;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A quick time button that is dragged: each drag step reports the pointer's world position,
    /// releasing the drag confirms the button.
    /// </summary>
    public class QuickTimeButtonDrag : QuickTimeButtonCanvas, IDragHandler, IEndDragHandler
    {
        public event Action<Vector3> OnDragEvent;

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position);
            position.z = 0f;
            OnDragEvent?.Invoke(position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Success();
        }
    }
}
