/*
 * Connects the place-value model to a list of number views. On Start it subscribes to the model,
 * pushes the current values for places 0–3 so the views begin in sync, hooks each view's
 * visibility change and sets up the views' colors. OnDestroy removes both subscriptions. Any
 * visibility change is reported as an interaction that starts and ends at once.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberViewController : MonoBehaviour, IInteractionController
    {
        [SerializeField] private List<PlaceValueNumberView> views;
        [SerializeField] private PlaceValueNumberModel model;

        public List<PlaceValueNumberView> Views => views;
        
        public event InteractionEvent OnInteractionStart;
        public event InteractionEvent OnInteractionEnd;

        private void Start()
        {
            model.onPlaceValueChanged += OnPlaceValueChanged;
            // Views only hear about changes made after subscription, so the current state is
            // replayed here.
            for (int i = 0; i <= 3; i++)
            {
                OnPlaceValueChanged(model.GetPlaceValue(i));
            }

            foreach (var view in views)
            {
                view.OnVisibleChange += OnVisibleChange;
                view.SetUpPlaceValueColors();
            }
        }
        
        private void OnDestroy()
        {
            model.onPlaceValueChanged -= OnPlaceValueChanged;

            foreach (var view in views)
            {
                view.OnVisibleChange -= OnVisibleChange;
            }
        }

        private void OnVisibleChange(IView view)
        {
            // Both events fire back to back, so listeners see one instant interaction.
            OnInteractionStart?.Invoke(this);
            OnInteractionEnd?.Invoke(this);
        }

        /// <summary>
        /// Every view receives every change, in list order.
        /// </summary>
        private void OnPlaceValueChanged(Model.PlaceValue placeValue)
        {
            foreach (var view in views)
            {
                view.SetPlaceValue(placeValue.place, placeValue.value);
            }
        }
    }
}
