/*
 * A clickable action button inside a profile list item. It carries an action string and an icon
 * sprite, and on each click it raises onProfileListItemAction with itself, so a listener can read
 * Action. The button listener is attached in Start. The button's interactable flag follows the
 * component's enabled state through OnEnable and OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListItemActionView : View
    {
        [UnityEngine.SerializeField]
        [Header("Action")]
        private string action;
        [UnityEngine.SerializeField]
        private Button button;
        [UnityEngine.SerializeField]
        private Image icon;

        public delegate void ProfileListItemActionViewEvent(ProfileListItemActionView action);

        public event ProfileListItemActionView.ProfileListItemActionViewEvent onProfileListItemAction;

        public Sprite Icon
        {
            get
            {
                return this.icon.sprite;
            }
            set
            {
                this.icon.sprite = value;
            }
        }

        public string Action
        {
            get
            {
                return this.action;
            }
            set
            {
                this.action = value;
            }
        }

        public override void Start()
        {
            base.Start();
            // The listener is added in Start, so clicks that happen before Start has run raise
            // nothing.
            this.button.onClick.AddListener(new UnityAction(this.OnClick));
        }

        private void OnClick()
        {
            // The event is copied to a local so the null check and the call see the same delegate
            // list. With no subscribers the click is dropped.
            ProfileListItemActionView.ProfileListItemActionViewEvent actionViewEvent = this.onProfileListItemAction;
            if (actionViewEvent == null)
                return;
            actionViewEvent(this);
        }

        private void OnEnable()
        {
            this.button.interactable = true;
        }

        private void OnDisable()
        {
            this.button.interactable = false;
        }
    }
}
