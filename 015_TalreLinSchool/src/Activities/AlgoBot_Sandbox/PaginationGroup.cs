/*
 * Reports which page toggle was picked. Start subscribes to every active child Toggle, and each
 * value change looks up the EventSystem's selected object; if it is a Toggle in the assigned
 * group, onPageSelected receives its sibling index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    public class PaginationGroup : MonoBehaviour
    {
        [Serializable]
        private class PaginationEvent : UnityEvent<int> {}

        [SerializeField]
        private PaginationEvent onPageSelected;

        [SerializeField]
        private ToggleGroup group;
        
        private void Start()
        {
            foreach (var toggle in GetComponentsInChildren<Toggle>())
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            // Ignores isOn, so a toggle switching off can report too; changes made from code with
            // nothing selected report nothing.
            var toggle = EventSystem.current.currentSelectedGameObject?.GetComponent<Toggle>();
            
            if (toggle && toggle.group == group)
                onPageSelected.Invoke(toggle.GetComponent<RectTransform>().GetSiblingIndex());
        }
    }
}
