/*
 * Builds a scrollable list of themes, each holding one entry per aggregated session, with the
 * session's small activity cards inside. Create clears the view, asking the instantiator to spare
 * an inside title bar, and adds a container for each theme. It then walks the theme's sessions in
 * order and gives each one a hidden placeholder, a "no trackable activities" placeholder or a full
 * session entry. Outside teacher mode, a run of consecutive hidden sessions collapses into one
 * placeholder; the flag that tracks the run is also passed to the OnClick factory. After each
 * theme, the last entry added gets its title offset and a shadow colour adjusted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices;
using TeacherAccess = TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class SessionListWithSmallActivities : ScreenBuilderBase
    {
        /// <summary>
        /// Optional hook run on each full session entry right after it is created and named, before
        /// its cards are added.
        /// </summary>
        private readonly Action<RectTransform, ISessionInfo> CustomFix;
        /// <summary>
        /// Factory called once per clickable entry with the hidden-run flag and the session; the
        /// action it returns is wired to that entry.
        /// </summary>
        private readonly Func<bool, ISessionInfo, Action> OnClick;
        private readonly TeacherAccess.TeacherMode teacherMode;

        public SessionListWithSmallActivities(ActivityViewManager activityViewManager,
            IViewInstantiator viewInstantiator,
            HubPresset presets,
            StatusInfo.FromPath screenType,
            Action OnExit,
            Action<RectTransform, ISessionInfo> CustomFix,
            Func<bool, ISessionInfo, Action> OnClick, TeacherAccess.TeacherMode teacherMode) : base(
            activityViewManager, viewInstantiator, presets, screenType, OnExit)
        {
            this.CustomFix = CustomFix;
            this.OnClick = OnClick;
            this.teacherMode = teacherMode;
        }

        /// <summary>
        /// Nothing is cached between calls, so each call rebuilds the whole screen from the given
        /// themes.
        /// </summary>
        public void Create(List<ThemeAggregatedInfo> themes)
        {
            ViewInstantiator.Clear(true);

            foreach (var theme in themes)
            {
                var themeContainer = ViewInstantiator.AddContainer(presets.mainContainerPrefabForSession, theme.name,
                    theme.id);
                // Switches off two fixed descendants of the theme container's first sibling; the
                // index paths depend on the prefab hierarchy.
                themeContainer.parent.GetChild(0).GetChild(1).GetChild(1).gameObject.SetActive(false);
                themeContainer.parent.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);

                // True while the previous entry in this theme was a hidden placeholder; it starts
                // false for every theme.
                var hiddenSessionWasSetUp = false;

                RectTransform session = null;

                foreach (var lastModificationSession in theme.aggregatedSessions)
                {
                    // A session whose Index is 0 clears the flag, so a hidden session there always
                    // gets its own placeholder, even right after another hidden one.
                    hiddenSessionWasSetUp &= (lastModificationSession.sessionInfo.Index != 0);
                    RectTransform tmp = null;
                    // Hidden sessions are collapsed only for non-teachers; in teacher mode this
                    // branch never runs, so the flag stays false.
                    if (lastModificationSession.isHidden && !teacherMode.Active)
                    {
                        if (hiddenSessionWasSetUp)
                        {
                            // Later hidden sessions of the same run add nothing and, because of
                            // the continue, neither replace the remembered last entry nor get a
                            // click handler.
                            continue;
                        }
                        else
                        {
                            hiddenSessionWasSetUp = true;
                            tmp = ViewInstantiator.AddSubContainer(presets.hiddenSession, themeContainer, "");
                            tmp.name = "Hidden Session " + lastModificationSession.sessionInfo.GetHumanIndexPath() +
                                       "...";
                        }
                    }
                    else
                    {
                        // Only in teacher mode: a session with no trackable Basic activity gets
                        // the placeholder prefab instead of cards. Outside teacher mode every
                        // visible session takes the full-entry branch.
                        if (teacherMode.Active && lastModificationSession.sessionInfo.Activities.Any(activity =>
                            activity.IsTrackable() &&
                            activity.AdvancementType == ActivityAdvancementType.Basic) == false)
                        {
                            tmp = ViewInstantiator.AddSubContainer(presets.hiddenSession, themeContainer, "");
                            tmp.name = "No Trackable Activities " +
                                       lastModificationSession.sessionInfo.GetHumanIndexPath();
                        }
                        else
                        {
                            // A visible session ends any hidden run, so the next hidden session
                            // starts a new placeholder.
                            hiddenSessionWasSetUp = false;
                            tmp = ViewInstantiator.AddSubContainer(presets.sessionStarPrefabForSession, themeContainer,
                                lastModificationSession.sessionInfo.GetGlobalIndex().ToString());
                            tmp.name = lastModificationSession.sessionInfo.GetHumanIndexPath();
                            CustomFix?.Invoke(tmp, lastModificationSession.sessionInfo);
                            var hasSeparator = false;
                            var index = 0;
                            // Basic cards are added in a first pass, so they always come before
                            // Intermediate ones whatever their order in Activities.
                            foreach (var activity in lastModificationSession.sessionInfo.Activities)
                            {
                                if (activity.IsTrackable() && activity.AdvancementType == ActivityAdvancementType.Basic)
                                {
                                    index++;
                                    InstantiateSmallActivityCard(tmp, activity, ViewInstantiator, true);
                                }
                            }

                            foreach (var activity in lastModificationSession.sessionInfo.Activities)
                            {
                                if (activity.IsTrackable() &&
                                    activity.AdvancementType == ActivityAdvancementType.Intermediate)
                                {
                                    // The separator is added once, before the first trackable
                                    // Intermediate activity, whether or not that activity is
                                    // unlocked.
                                    if (!hasSeparator)
                                    {
                                        GameObject.Instantiate(presets.cardSeparator, tmp);
                                        hasSeparator = true;
                                    }

                                    // Each locked Intermediate activity still takes a slot in the
                                    // entry as a hidden small card.
                                    if (lastModificationSession.isAdvancedUnlocked || teacherMode.Active)
                                    {
                                        index++;
                                        InstantiateSmallActivityCard(tmp, activity, ViewInstantiator, true);
                                    }
                                    else
                                    {
                                        GameObject.Instantiate(presets.smallCardHiddenPrefab, tmp);
                                    }
                                }
                            }
                        }
                    }

                    // Only entries whose prefab carries an EventTrigger become clickable; the same
                    // action goes to the scroll-aware trigger and to an ActionComponent.
                    var trigger = tmp.GetComponent<EventTrigger>();
                    if (trigger != null)
                    {
                        // For a hidden placeholder the flag is true here and for a full entry it
                        // is false; a teacher-mode "no trackable" placeholder also receives false.
                        var onClick = OnClick(hiddenSessionWasSetUp, lastModificationSession.sessionInfo);
                        trigger.MakeScrollableButtonInScrollRect(ViewInstantiator.ScrollRectComponent, () => true,
                            onClick);
                        tmp.gameObject.AddComponent<ActionComponent>().action = onClick;
                    }

                    // Remembers the last entry added, which is what the adjustment after the loop
                    // targets.
                    session = tmp;
                }


                // Null when the theme has no sessions, in which case no adjustment is made.
                if (session != null)
                {
                    // The entry's first child is taken as its title; setting offsetMin.y to 0 pins
                    // the title's bottom edge to the entry's bottom edge.
                    var sessionTitle = session.GetChild(0) as RectTransform;
                    sessionTitle.offsetMin = new Vector2(sessionTitle.offsetMin.x, 0);
                    session.parent.parent.parent.GetChild(0).GetChild(0).GetComponent<Image>().color =
                        presets.shadowSession;
                }
            }
        }
    }
}
