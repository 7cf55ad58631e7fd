/*
 * Builds a flat screen of activity cards. Create clears the view instantiator and then, through
 * the base class and the activity view manager, adds one card per activity to the instantiator's
 * main container.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ActivityScreenBuilder : ScreenBuilderBase
    {
        public ActivityScreenBuilder(ActivityViewManager activityViewManager, IViewInstantiator viewInstantiator,
            HubPresset presets, StatusInfo.FromPath screenType, Action onExit)
            : base(activityViewManager, viewInstantiator, presets, screenType, onExit)
        {
        }

        public void Create(IEnumerable<ActivityInfo> activities)
        {
            // The instantiator is cleared before any card is added, so a repeated Create starts
            // again from a cleared view instead of adding to the earlier cards.
            ViewInstantiator.Clear(false);
            foreach (var activity in activities)
            {
                InstantiateActivityCard(ViewInstantiator.MainContainer, activity, ViewInstantiator);
            }
        }
    }
}
