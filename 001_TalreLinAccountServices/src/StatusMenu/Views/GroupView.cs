/*
 * Shows a group's name in a text label. It fills the label on Start when refreshOnStart is set,
 * and again each time a different group is assigned.
 */
using System;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    [RequireComponent(typeof(RectTransform))]
    public class GroupView : valrovia.ViewSystem.View
    {
        [SerializeField] private bool refreshOnStart;
        [SerializeField] private Text classText;
        [SerializeField] private ProfileViewData.Group groupViewData;

        [NonSerialized] private RectTransform rectTransform;

        private new void Start()
        {
            base.Start();

            if (refreshOnStart)
            {
                Refresh();
            }
        }

        public ProfileViewData.Group GroupViewData
        {
            get => groupViewData;
            set
            {
                // The setter and Refresh(group) call each other. This check ends that loop: the
                // second pass assigns a value equal to the stored one and returns here.
                if (value.Equals(groupViewData))
                {
                    return;
                }

                groupViewData = value;
                Refresh(groupViewData);
            }
        }
        
        /// <summary>
        /// Looks up the RectTransform on first access and caches it in the non-serialized field.
        /// </summary>
        public RectTransform RectTransform => rectTransform ??= GetComponent<RectTransform>();

        public void Refresh()
        {
            Refresh(groupViewData);
        }

        public void Refresh(ProfileViewData.Group groupViewData)
        {
            // The parameter hides the field, so this label text comes from the argument.
            classText.text = groupViewData.name;

            // Goes through the property, not the field. A new value is stored and runs one more
            // Refresh pass, which stops at the equality check.
            GroupViewData = groupViewData;
        }
    }
}
