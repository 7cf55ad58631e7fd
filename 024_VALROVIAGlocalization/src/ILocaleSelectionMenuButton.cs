/*
 * View contract for one picker button holding a culture name, a flag sprite and a label, with a
 * selection event.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace VALROVIA.Glocalization
{
    public interface ILocaleSelectionMenuButton : IView
    {
        event LocaleEvent onLocaleSelected;

        string CultureName { get; set; }
        Sprite Flag { get; set; }
        string Label { get; set; }
    }
}
