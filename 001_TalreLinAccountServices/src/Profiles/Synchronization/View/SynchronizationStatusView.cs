/*
 * Shows an icon for the current synchronization state and raises onTouch when the view is clicked.
 * Icons come from a state-to-sprite list set in the inspector. The image is set at Start and again
 * whenever State changes to a different value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Synchronization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class SynchronizationStatusView : valrovia.ViewSystem.View, ISynchronizationStatusView, IPointerClickHandler
    {
        [Serializable]
        private class SynchronizationStateIcon
        {
            public SynchronizationState state;
            public Sprite icon;
        }

        [SerializeField]
        private List<SynchronizationStateIcon> stateIcons;

        /// <summary>
        /// The state shown at Start, which can be set in the inspector.
        /// </summary>
        [SerializeField]
        private SynchronizationState state = SynchronizationState.Synchronized;

        [SerializeField]
        private Image image;
        

        public event Action onTouch;

        private void Start()
        {
            base.Start();
            Refresh();   
        }

        private void Refresh()
        {
            Refresh(state);
        }
        
        private void Refresh(SynchronizationState synchronizationState)
        {
            // First throws if no icon is listed for the state. When a state is listed twice, the
            // first matching entry wins.
            image.sprite = stateIcons.First(s => s.state == synchronizationState).icon;
        }

        public SynchronizationState State
        {
            get => state;
            set
            {
                // Assigning the same value does nothing, so the sprite is only looked up on a real
                // change.
                if (state == value)
                    return;
                
                state = value;
                Refresh(state);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Does nothing when no one has subscribed.
            onTouch?.Invoke();
        }
    }
}
