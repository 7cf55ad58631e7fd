/*
 * Attaches click logging to configured UI elements. Each click sends a Navigate Menu event with
 * the clicked object's name, the element's name and the configured scene name. In Start, event
 * triggers get a new PointerClick entry and buttons get an onClick listener. OnDestroy removes
 * them again.
 */
using System;
using System.Collections.Generic;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    public class NavigationAnalyticsController : MonoBehaviour
    {
        [Inject]
        private IAnalytics analytics;

        [SerializeField]
        private string sceneName;

        [SerializeField]
        private List<NavigationElement<EventTrigger>> eventTriggers = new List<NavigationElement<EventTrigger>>();

        [SerializeField]
        private List<NavigationElement<Button>> buttons = new List<NavigationElement<Button>>();

        private void Start()
        {
            foreach (var e in eventTriggers)
            {
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;

                // The foreach variable is fresh on each iteration, so each closure logs its own
                // element.
                entry.callback.AddListener((data) => { LogNavigationAnalyticEvent(e); });

                e.component.triggers.Add(entry);
            }

            foreach (var b in buttons)
            {
                b.component.onClick.AddListener(() => { LogNavigationAnalyticEvent(b); });
            }
        }

        private void LogNavigationAnalyticEvent<T>(NavigationElement<T> element) where T : Component
        {
            // The group name sent is taken from the element's name field.
            analytics.LogEvent("Navigate Menu", new Dictionary<string, object>()
            {
                {"element_name", element.component.gameObject.name},
                {"element_group_name", element.name},
                {"element_scene_name", sceneName}
            });
        }

        private void OnDestroy()
        {
            foreach (var e in eventTriggers)
            {
                // Clear removes every entry on the trigger, including entries not added by this
                // controller.
                e.component.triggers.Clear();
            }

            foreach (var b in buttons)
            {
                b.component.onClick.RemoveAllListeners();
            }
        }

        [Serializable]
        private class NavigationElement<T> where T : Component
        {
            public string name;
            public string groupName;
            public T component;
        }
    }
}
