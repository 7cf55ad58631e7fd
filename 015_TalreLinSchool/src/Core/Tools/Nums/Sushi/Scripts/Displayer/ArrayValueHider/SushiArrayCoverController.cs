/*
 * Keeps a sushi array's cover in step with its sushi: the cover view's visibility is the Cover
 * state, and the shown text is kept in coverExpression. Awake sets the text to "?", subscribes to
 * the sushi's value and orientation events and can show the cover. Each event can reset the text
 * and show the cover again, according to the serialized flags. OnDestroy removes both
 * subscriptions.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiArrayCoverController : MonoBehaviour, ISushiArrayCoverController
    {
        [SerializeField]
        protected bool hideOnValueChange = true;

        [SerializeField]
        protected bool hideOnOrientationChange = true;

        [SerializeField]
        protected bool resetOnValueChange = true;

        [SerializeField]
        protected bool resetOnOrientationChange = true;

        [SerializeField]
        protected bool hideOnAwake = true;

        [SerializeField]
        protected Sushi sushi;

        [SerializeField]
        protected SushiArrayCoverView view;

        /// <summary>
        /// Text shown on the cover; Awake overwrites any serialized value with "?".
        /// </summary>
        [SerializeField]
        protected string coverExpression = "";
        protected const string initialExpression = "?";

        /// <summary>
        /// Reads the view's visibility, so this state lives only in the view.
        /// </summary>
        public bool Cover
        {
            get
            {
                return view.Visible;
            }
        }

        public string CoverExpression
        {
            get
            {
                return coverExpression;
            }
        }

        private void Awake()
        {
            // Initialize the cover expression
            SetCoverExpression(initialExpression);

            sushi.OnValueChange += OnValueChange;
            sushi.onOrientationChangeEnd += OnOrientationChanged;

            if (hideOnAwake)
                SetCover(true);
        }


        protected void OnValueChange(int multiplier, int multiplicand)
        {
            if (resetOnValueChange)
                SetCoverExpression(initialExpression);

            if (hideOnValueChange)
                SetCover(true);
        }

        protected void OnOrientationChanged()
        {
            if (resetOnOrientationChange)
                SetCoverExpression(initialExpression);

            if (hideOnOrientationChange)
                SetCover(true);
        }

        public virtual void ToggleCover()
        {
            SetCover(!view.Visible);
        }

        public virtual void SetCover(bool hide)
        {
            // Acts only when the state changes. When the cover ends up not visible, its text goes
            // back to "?", so the next time it is shown it starts from "?".
            if (hide != view.Visible)
            {
                view.SetVisible(hide);

                if (!view.Visible)
                    SetCoverExpression("?");
            }
        }

        public virtual void SetCoverExpression(string expression)
        {
             coverExpression = expression;
             view.SetExpression(coverExpression);
        }

        private void OnDestroy()
        {
            // Unity's object test skips unsubscribing when the sushi reference is unassigned or
            // already destroyed.
            if (sushi)
            {
                sushi.OnValueChange -= OnValueChange;
                sushi.onOrientationChangeEnd -= OnOrientationChanged;
            }
        }
    }
}
