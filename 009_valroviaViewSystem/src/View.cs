/*
 * Coordinates a view's visibility across the other view components on its GameObject. Start calls
 * Initialize, which picks the root, collects the handlers and initializers and applies the
 * starting state. SetVisible and SetVisibleAsync record the new state and notify the listener on a
 * real change. They then run the shared animation coroutine, which applies the view's own step and
 * then runs every handler at once, waiting for all of them.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace valrovia.ViewSystem {
    public class View : ViewHandler, IView, IViewInitializer {
        private System.Action<IView> onVisibilityChange;
        [SerializeField]
        protected bool visible = true;
        [SerializeField]
        protected Transform root;
        [SerializeField]
        protected bool invisibleOnStart;
        private IViewHandler[] handlers;
        private IViewInitializer[] initializers;
        private IEnumerator[] enumerators;
        private bool initialized;
        public bool IsInvisibleOnStart { get { return invisibleOnStart; } }
        public bool InvisibleOnStart { get { return invisibleOnStart; } set { invisibleOnStart = value; } }
        public bool Visible { get { return visible; } set { SetVisible(value); } }
        public System.Action<IView> OnVisibleChange { get { return onVisibilityChange; } set { onVisibilityChange = value; } }

        public virtual void Start() {
            // A view flagged invisible on start begins hidden whatever the serialized visible
            // value is.
            Initialize((!invisibleOnStart) && visible);
        }

        public void Initialize(bool visible) {
            InitializeRoot();
            InitializeViewComponents();
            this.visible = visible;
            foreach (IViewInitializer initializer in initializers) {
                // GetComponents also returns this view, so it is skipped; calling it would recurse
                // into this same method.
                if (!initializer.Equals(this)) initializer.Initialize(visible);
            }
            // The view itself does not count as an initializer here; without any other the root
            // is switched directly.
            if (initializers.All(initializer => initializer.Equals(this))) {
                root.gameObject.SetActive(visible);
            }
            initialized = true;
        }
        private void InitializeRoot() {
            root = root ? root : transform;
        }

        private void InitializeViewComponents() {
            initializers = GetComponents<IViewInitializer>();
            // The view is excluded from its own handler list. Disabled handlers are dropped only
            // here, so enabling one later has no effect until Initialize runs again.
            handlers = GetComponents<IViewHandler>().Where(vh => !vh.Equals(this) && vh.Enabled).ToArray();
            enumerators = new IEnumerator[handlers.Length];
        }

        public void SetVisible(bool visible) {
            // Handler coroutines are started on this component, so this also cancels any show or
            // hide still running from a previous call.
            StopAllCoroutines();
            var changed = this.visible != visible;
            this.visible = visible;
            if (changed && onVisibilityChange != null) onVisibilityChange(this);
            // Coroutines cannot be started on an inactive object, so a hidden view reactivates
            // itself before animating.
            if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
            StartCoroutine(SetVisibleAnimation());
        }

        public IEnumerator SetVisibleAsync(bool visible) {
            // Unlike SetVisible, nothing is stopped or activated here; the caller drives the
            // returned coroutine.
            var changed = this.visible != visible;
            this.visible = visible;
            if (changed && onVisibilityChange != null) onVisibilityChange(this);
            yield return SetVisibleAnimation();
        }

        private IEnumerator SetVisibleAnimation() {
            // Before Initialize has run there is nothing to animate, and the call only records the
            // state.
            if (handlers != null && initialized) {
                for (int i = 0; i < handlers.Length; i++) {
                    enumerators[i] = handlers[i].SetVisibleAnimation(visible);
                }
                yield return SetVisibleAnimation(visible);
                // Each handler runs as its own coroutine so the instructions it yields are
                // honoured; the view waits until all have finished.
                Coroutine[] running = new Coroutine[enumerators.Length];
                for (int i = 0; i < enumerators.Length; i++) {
                    if (enumerators[i] != null) running[i] = StartCoroutine(enumerators[i]);
                }
                for (int i = 0; i < running.Length; i++) {
                    if (running[i] != null) yield return running[i];
                }
                System.Array.Clear(enumerators, 0, enumerators.Length);
            }
        }

        public override IEnumerator SetVisibleAnimation(bool visible) {
            // With no handler the root is switched directly; otherwise the handlers decide how the
            // view appears.
            if (handlers.Length == 0) {
                root.gameObject.SetActive(visible);
            }
            yield return 0;
        }

    }
}
