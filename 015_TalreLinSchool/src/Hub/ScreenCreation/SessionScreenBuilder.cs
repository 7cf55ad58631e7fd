/*
 * Shows one session's activities as full-size cards in the instantiator's main container.
 * Initialize stores the session, and Create clears the container and adds one card per activity in
 * the order given.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class SessionScreenBuilder : ScreenBuilderBase
    {
        private ISessionInfo sessionInfo;

        public SessionScreenBuilder(ActivityViewManager activityViewManager,
            IViewInstantiator viewInstantiator,
            HubPresset presets,
            StatusInfo.FromPath screenType,
            System.Action OnExit = null) : base(activityViewManager, viewInstantiator, presets, screenType, OnExit)
        {
        }

        public void Initialize(ISessionInfo sessionInfo)
        {
            this.sessionInfo = sessionInfo;
        }

        public void Create(IEnumerable<IActivityInfo> activities)
        {
            // False tells the instantiator not to spare a title-bar child when clearing.
            ViewInstantiator.Clear(false);
            foreach (var activity in activities)
            {
                // Cards go straight into MainContainer, with no theme or session containers around
                // them.
                InstantiateActivityCard(ViewInstantiator.MainContainer, activity, ViewInstantiator);
            }
        }
    }
}
