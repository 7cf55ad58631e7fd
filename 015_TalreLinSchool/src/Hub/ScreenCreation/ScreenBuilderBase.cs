/*
 * Base for screen builders. The constructor captures the activity view manager, a view
 * instantiator, the presets, the screen type and an exit callback. The two helpers then pass each
 * card request on to the activity view manager, adding the stored screen type and exit callback.
 * Subclasses only choose the container, the activity and the instantiator for each card.
 */
using System;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Navigation;
using UnityEngine;
using UnityEngine.UI;

namespace  TalreLin.School.Hub.ScreenCreation
{
    public abstract class ScreenBuilderBase
    {
        /// <summary>
        /// Public, so that subclasses and callers can clear this instantiator or reach its main
        /// container.
        /// </summary>
        public IViewInstantiator ViewInstantiator { get; }
        private readonly ActivityViewManager activityViewManager;

        protected readonly HubPresset presets;
        private readonly StatusInfo.FromPath screenType;
        private readonly Action onExit;

        protected ScreenBuilderBase( ActivityViewManager activityViewManager,IViewInstantiator viewInstantiator, HubPresset presets, StatusInfo.FromPath screenType, Action onExit)
        {
            this.activityViewManager = activityViewManager;
            this.presets = presets;
            this.screenType = screenType;
            this.onExit = onExit;
            ViewInstantiator = viewInstantiator;
        }

        /// <summary>
        /// The instantiator is a parameter, not the stored one, so a subclass can place a card
        /// through another instantiator and still keep this builder's screen type and exit
        /// callback.
        /// </summary>
        protected RectTransform InstantiateActivityCard(RectTransform container, IActivityInfo activityInfo, IViewInstantiator instantiator,
           Action<CardConfigurator> AddMoreConfiguration = null)
        {
            return activityViewManager.InstantiateActivityCard(container, activityInfo, instantiator, screenType,
                AddMoreConfiguration, onExit);
        }

        /// <summary>
        /// withStar defaults to true, and it is passed on with the optional configuration callback
        /// unchanged.
        /// </summary>
        protected RectTransform InstantiateSmallActivityCard(RectTransform container, IActivityInfo activityInfo, IViewInstantiator instantiator, bool withStar = true,
           Action<CardConfigurator> AddMoreConfiguration = null)
        {
            return activityViewManager.InstantiateSmallActivityCard(container, activityInfo, instantiator, screenType,
                withStar, AddMoreConfiguration, onExit);
        }
    }
}
