/*
 * Screen component for a list of quiz activities gathered from the whole curriculum. Initialize
 * must run first. It shows the entry trigger only in teacher mode when the config allows teacher
 * quizzes, and keeps that in step with later teacher-mode changes. It also builds a StartedSandbox
 * builder over a full-size hierarchical instantiator. A click on the trigger moves to the quiz
 * screen, whose load step runs ConstructQuizList to collect, group and show the activities before
 * starting a resize coroutine.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using Zenject;
namespace TalreLin.School.Hub.ScreenCreation
{
    public class QuizListManager : ScreenViewList
    {
        [SerializeField] private EventTrigger quizListTrigger;
        [Header("Quizz List")]
        [SerializeField] private RectTransform quizzListContainer;
        [SerializeField] private ScrollRect quizzListScrollRect;

        private StartedSandbox allUsedQuizInLdList;

        private HubConfig hubConfig;
        public void Initialize(HubConfig settings)
        {
            this.hubConfig = settings;

            quizListTrigger.gameObject.SetActive(teacherMode.Active && settings.ShowProfQuizzes);
            // The handler is stored in the inherited addedOnProfModChange field before it is
            // subscribed, and it reads the settings passed to this call.
            addedOnProfModChange = (activated) =>
            {
                quizListTrigger.gameObject.SetActive(activated && settings.ShowProfQuizzes);
            };
           
            teacherMode.onTeacherModeChanged += addedOnProfModChange;

            IViewInstantiator instantiatorQuizListContainer = new HierarchicalViewInstantiator(false);
            // The full-size hierarchical layout is used here, and no fourth init value is passed.
            instantiatorQuizListContainer.Init(instantiator, quizzListContainer, quizzListScrollRect, null);

            // The exit callback saves the list's vertical scroll position to the status so the
            // next build can pass it back. The true flag and the two toggle methods of the status
            // are handed to the builder unchanged.
            allUsedQuizInLdList = new StartedSandbox(activityManager,instantiatorQuizListContainer,this.settings,StatusInfo.FromPath.AllUsedQuizzesInLDList, () =>
            {
                status.AllUsedQuizInLDListScroll = quizzListScrollRect.verticalNormalizedPosition;
            },true,status.ToggleActivity ,status.GetToggleActivityState );

            InitTiggers();
        }

        private void InitTiggers()
        {
            {
                EventTrigger.Entry pointerClick = new EventTrigger.Entry();
                pointerClick.eventID = EventTriggerType.PointerClick;
                pointerClick.callback.AddListener((data) =>
                {
                    // The list is rebuilt on every click, as the load step of the new screen, so
                    // it reflects the current curriculum and status.
                    navigator.ChangeScreen(ScreenType.AllUsedQuizzesInLD, Load: (() => { ConstructQuizList(); }));
                });
                quizListTrigger.triggers.Add(pointerClick);
            }
        }

        public void ConstructQuizList()
        {
            var aggregateActivities = new List<ActivityViewInfo>();
            foreach (var chapter in curriculum.Chapters)
            {
                foreach (var themeInfo in chapter.Themes)
                {
                    foreach (var session in themeInfo.Sessions)
                    {
                        foreach (var tool in session.Activities)
                        {
                            // Keeps quizzes, plus any other activity that has achievements.
                            if (tool.ToolType == ActivityToolType.Quiz || tool.HasAchievements())
                            {
                                // Activities named UNDEFINED are left out.
                                if (tool.Name != "UNDEFINED")
                                {
                                    aggregateActivities.Add(new ActivityViewInfo(tool, session.GetHumanName(hubConfig)));
                                }
                            }
                        }
                    }
                }
            }
            // Groups by the activity's default localized name, so one activity used in several
            // sessions becomes one group with an entry for each session.
            var knownActivities = aggregateActivities.GroupBy(aggregated => HubLocalizationUtility.GetDefaultActivity(aggregated.activity.Name), aggregated => aggregated);
           

            allUsedQuizInLdList.Create(knownActivities);
            // The coroutine gets the scroll value last saved by the exit callback.
            StartCoroutine(UpdateResizingAtEndOfFrame(quizzListContainer.gameObject,quizzListScrollRect, status.AllUsedQuizInLDListScroll));
        }
    }
}
