/*
 * Base for view handlers; Enabled maps to the component's enabled flag, which View checks when
 * collecting handlers.
 */
using System.Collections;
using UnityEngine;
namespace valrovia.ViewSystem {
    public abstract class ViewHandler : MonoBehaviour, IViewHandler {
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        public abstract IEnumerator SetVisibleAnimation(bool visible);

    }
}
