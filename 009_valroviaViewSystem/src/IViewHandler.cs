/*
 * Component that plays a view's show or hide step as a coroutine.
 */
using System.Collections;
namespace valrovia.ViewSystem {
    public interface IViewHandler {
        bool Enabled { get; set; }
        IEnumerator SetVisibleAnimation(bool visible);
    }
}
