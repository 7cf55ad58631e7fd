/*
 * Contract for a view whose visibility can be set immediately, awaited as a coroutine, and
 * observed.
 */
using System.Collections;
using System;

namespace valrovia.ViewSystem {
    public interface IView {
        Action<IView> OnVisibleChange { get; set; }
        bool Visible { get; set; }
        void SetVisible(bool visible);
        IEnumerator SetVisibleAsync(bool visible);
    }
}
