/*
 * Enables the object's BoxCollider when its view is shown and disables it when hidden, both at
 * initialization and on each later visibility change.
 */
using System.Collections;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.Numbers.App.ServiceLayers.TalreLinAccount {
    public class ViewColliderHandler : ViewHandler, IViewInitializer {
        private Collider collider;

        void Start() => collider = collider ?? GetComponent<BoxCollider>();

        public override IEnumerator SetVisibleAnimation(bool visible) {
            collider.enabled = visible;
            yield return null;
        }

        public void Initialize(bool visible) {
            collider = GetComponent<BoxCollider>();
            collider.enabled = visible;
        }

    }
}
