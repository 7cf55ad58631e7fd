/*
 * Links other views to this one: included views follow its visibility and excluded views take the
 * opposite. In ForceState mode a linked view is always set. In RespectState mode its previous
 * visibility is remembered on show and restored on the following hide. Nothing happens until Start
 * has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace valrovia.ViewSystem {
    public class ViewCompositor : ViewHandler, IViewHandler {
        public static ViewCompositor source;

        [Serializable]
        private class ViewComposite {
            public enum Mode { RespectState, ForceState }
            [SerializeField]
            public View view;
            [SerializeField]
            public Mode mode;
            [NonSerialized]
            public bool refresh;
            [NonSerialized]
            public bool remembered;
        }
        [SerializeField]
        private List<ViewComposite> includes;
        [SerializeField]
        private List<ViewComposite> excludes;

        private bool initialized;

        public void Start() { initialized = true; }

        public override IEnumerator SetVisibleAnimation(bool visible) {
            if (initialized) {
                foreach (var composite in includes) {
                    if (composite.mode == ViewComposite.Mode.RespectState) {
                        if (visible) {
                            // For example, an included view that was hidden is remembered as false
                            // and shown; when this view hides, the refresh flag is cleared and
                            // that view is hidden again.
                            composite.refresh = true;
                            composite.remembered = composite.view.Visible;
                            composite.view.SetVisible(visible);
                        } else {
                            // A hide without an earlier recorded show leaves the linked view
                            // untouched.
                            if (composite.refresh) {
                                composite.refresh = false;
                                composite.view.SetVisible(composite.remembered);
                            }
                        }
                    } else composite.view.SetVisible(visible);
                }
                foreach (var composite in excludes) {
                    if (composite.mode == ViewComposite.Mode.RespectState) {
                        if (visible) {
                            composite.refresh = true;
                            composite.remembered = composite.view.Visible;
                            // An excluded view that was visible is remembered as true and hidden,
                            // then shown again on the following hide.
                            composite.view.SetVisible(!visible);
                        } else {
                            if (composite.refresh) {
                                composite.refresh = false;
                                composite.view.SetVisible(composite.remembered);
                            }
                        }
                    } else composite.view.SetVisible(!visible);
                }
            }
            yield return null;
        }

    }
}
