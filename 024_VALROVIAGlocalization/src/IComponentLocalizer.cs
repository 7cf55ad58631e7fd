/*
 * Declares hooks for one component type that receive the localizer and the component, one before
 * and one after localization.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
    public interface IComponentLocalizer
    {
        System.Type ComponentType { get; }
        void BeforeLocalize(ILocalizer localizer, Component component);
        void AfterLocalize(ILocalizer localizer, Component component);
    }
}
