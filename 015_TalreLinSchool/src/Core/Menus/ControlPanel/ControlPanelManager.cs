/*
 * Keeps a registry of the control panel views in the scene and looks panels and their items up by
 * name. Lookups search the panels in registration order and return the first match, or null when
 * nothing matches. Registering a panel twice, or unregistering one that is not registered, throws
 * ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Menus.ControlPanel.View;
using UnityEngine;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    public class ControlPanelManager : MonoBehaviour
    {
        private readonly List<ControlPanelView> controlPanels = new List<ControlPanelView>();

        public IEnumerable<ControlPanelView> ControlPanels => controlPanels;

        public void Register(ControlPanelView controlPanel)
        {
            if (controlPanels.Contains(controlPanel))
            {
                throw new System.ArgumentException("The control panel has already been registered");
            }

            controlPanels.Add(controlPanel);
        }

        public void Unregister(ControlPanelView controlPanel)
        {
            if (!controlPanels.Contains(controlPanel))
            {
                throw new System.ArgumentException("The control panel has not been registered");
            }

            controlPanels.Remove(controlPanel);
        }

        /// <summary>
        /// Matches when the panel's GameObject name contains the text, so a short name can match
        /// several panels. The first panel in registration order wins.
        /// </summary>
        public ControlPanelView GetControlPanel(string name)
        {
            return controlPanels.FirstOrDefault(c => c.name.Contains(name));
        }

        /// <summary>
        /// Asks each panel in turn and stops at the first one that has the item. If the list is
        /// empty or no panel has the item, the result is null.
        /// </summary>
        public ControlPanelItemView GetControlPanelItem(string name)
        {
            ControlPanelItemView item = null;
            foreach (var controlPanel in controlPanels)
            {
                item = controlPanel.GetItem(name);
                if (item)
                {
                    break;
                }
            }
            return item;
        }
        /// <summary>
        /// The same search as above, but each panel is asked for an item of type T, so an item with
        /// the right name but the wrong type is skipped.
        /// </summary>
        public T GetControlPanelItem<T>(string name) where T : ControlPanelItemView
        {
            T item = null;
            foreach (var controlPanel in controlPanels)
            {
                item = controlPanel.GetItem<T>(name);
                if (item)
                {
                    break;
                }
            }
            return item;
        }
    }
}
