using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    /// <summary>
    /// Turns its GameObject on or off by a mode: subclasses say when it should be active and call
    /// Refresh when their mode changes.
    /// </summary>
    public abstract class ModeComponent : MonoBehaviour
    {
        protected abstract bool ShouldBeActive();

        protected virtual void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            gameObject.SetActive(ShouldBeActive());
        }
    }
}
