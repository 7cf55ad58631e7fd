/*
 * Base for the node views of the code display. It stores a serialized id and token, and gives
 * access to the view's rect transform and to the nearest node view above it in the hierarchy.
 * GetChildren lazily walks only the direct children of a container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{

    public abstract class AlgoCodeNodeView : View, IAlgoCodeNodeView
    {
        [Header("AlgoNode")]
        [SerializeField]
        private int id;

        [SerializeField]
        string token;

        public RectTransform RectTransform => transform as RectTransform;

        /// <summary>
        /// GetComponentInParent also checks this object itself, so the search starts at the parent
        /// transform.
        /// </summary>
        public IAlgoCodeNodeView Parent => transform.parent != null ? transform.parent.GetComponentInParent<AlgoCodeNodeView>() : null;

        public virtual string Token { get => token; set => token = value; }

        protected IEnumerable<T> GetChildren<T>(RectTransform container) where T : IAlgoCodeNodeView
        {
            foreach (Transform child in container)
            {
                var childView = child.GetComponent<T>();
                // Children without a component of the requested type are skipped rather than
                // yielded.
                if (childView != null)
                    yield return childView;
            }
        }

    }
}
