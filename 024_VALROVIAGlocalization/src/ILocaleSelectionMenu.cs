/*
 * View contract for a locale picker: a settable title, buttons that are added, checked, removed or
 * cleared by culture name, and an event that carries the selected culture name.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace VALROVIA.Glocalization
{
    public interface ILocaleSelectionMenu : IView
    {
        string Title { get; set; }

        event LocaleEvent onLocaleSelected;

        void AddLocaleSelectionButton(string cultureName, string label, Sprite flag);
        bool ContainsLocaleSelectionButton(string cultureName);
        void RemoveLocaleSelectionButton(string cultureName);
        void ClearLocaleSelectionButtons();
    }
}
