/*
 * Relays Unity's visibility callbacks for the attached sprite renderer to C# events and keeps the
 * last known state in Visible.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Utils
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class VisibilityDispatcher : MonoBehaviour
    {
        public bool Visible { get; private set; }

        public delegate void VisibilityEvent();
        public event VisibilityEvent onBecameInvisible;
        public event VisibilityEvent onBecameVisible;

        public void OnBecameInvisible()
        {
            Visible = false;
            if (onBecameInvisible != null)
                onBecameInvisible();
        }

        public void OnBecameVisible()
        {
            // The visible handlers run before Visible is set, so during them Visible still reads
            // false. The invisible handlers run after Visible has been cleared.
            if (onBecameVisible != null)
                onBecameVisible();
            Visible = true;
        }
    }
}
