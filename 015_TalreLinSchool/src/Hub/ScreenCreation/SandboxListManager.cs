/*
 * Screen component for the hub's sandbox entries: a direct slate launch, a list of default
 * sandboxes, and a list of sandboxes that have recorded progression. Init must run before the
 * triggers are clicked. It shows or hides the two triggers from the config and builds one builder
 * per list, each over its own container and ScrollRect. It then wires the click entries. Each list
 * is rebuilt on demand and then passed to a resize coroutine with the scroll position saved by
 * that list's exit callback.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Products;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

// ReSharper disable once CheckNamespace
namespace TalreLin.School.Hub.ScreenCreation
{
    public class SandboxListManager : ScreenViewList
    {
        [Inject] private IProductResourceLoader resourceLoader;
        [Inject] private HubConfig hubConfig;

        [SerializeField] private EventTrigger slateTrigger;
        [SerializeField] private EventTrigger sandboxListTrigger;

        [Header("SandBoxes List")]
        [SerializeField] private RectTransform startedSandboxesListContainer;
        [SerializeField] private ScrollRect startedSandboxesListScrollRect;

        [SerializeField] private RectTransform defaultSandboxesListContainer;
        [SerializeField] private ScrollRect defaultSandboxesListScrollRect;

        private ActivityScreenBuilder allSandboxInDefaultConfigList;
        private StartedSandbox startedSandbox;

        public void Init(HubConfig config)
        {
            // Visibility comes only from the config passed to Init, not from the injected
            // hubConfig.
            slateTrigger.gameObject.SetActive(config.slateInHub);
            sandboxListTrigger.gameObject.SetActive(config.displayStartedLabs);

            // Started sandboxes use the hierarchical layout with full-size cards, while the
            // default list uses the flat SimpleViewInstantiator.
            IViewInstantiator sandboxStartedContainer = new HierarchicalViewInstantiator(false);
            sandboxStartedContainer.Init(instantiator, startedSandboxesListContainer, startedSandboxesListScrollRect);
            IViewInstantiator sandboxStartedDefaultContainer = new SimpleViewInstantiator();
            sandboxStartedDefaultContainer.Init(instantiator, defaultSandboxesListContainer, defaultSandboxesListScrollRect);
            
            // Each builder's exit callback stores its own ScrollRect position in a separate status
            // field, so the two lists keep separate scroll positions.
            allSandboxInDefaultConfigList = new ActivityScreenBuilder(activityManager,sandboxStartedDefaultContainer,settings, StatusInfo.FromPath.AllSandboxInDefaultConfigList, () =>
            {
                status.AllSandboxInDefaultConfigListScroll = defaultSandboxesListScrollRect.verticalNormalizedPosition;
            });

            startedSandbox = new StartedSandbox(activityManager,sandboxStartedContainer,settings, StatusInfo.FromPath.StartedSandboxList, () =>
            {
                status.StartedSandboxListScroll = startedSandboxesListScrollRect.verticalNormalizedPosition;
            });

            InitTriggers();
        }

        private void InitTriggers()
        {
            {
                EventTrigger.Entry pointerClick = new EventTrigger.Entry();
                pointerClick.eventID = EventTriggerType.PointerClick;
                pointerClick.callback.AddListener(data =>
                {
                    // The slate trigger skips both lists and launches a fixed sandbox activity
                    // with tracking disabled, passing Main as its screen path.
                    activityManager.LaunchActivity(new ActivityInfo("Gym_Slate_Sandbox", "Default", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Disabled), StatusInfo.FromPath.Main);
                });
                slateTrigger.triggers.Add(pointerClick);
            }
            {
                EventTrigger.Entry pointerClick = new EventTrigger.Entry();
                pointerClick.eventID = EventTriggerType.PointerClick;
                pointerClick.callback.AddListener(data =>
                {
                    // ConstructDefaultSandboxList runs as the load step of the new screen, so the
                    // default list is rebuilt on each visit.
                    navigator.ChangeScreen(ScreenType.DefaultSandboxes, Load: ConstructDefaultSandboxList);
                });
                sandboxListTrigger.triggers.Add(pointerClick);
            }
        }

        public void ConstructDefaultSandboxList()
        {
            // The default list comes from the product resource loader, not from the curriculum.
            allSandboxInDefaultConfigList.Create(SandboxUtility.GetLabScreenSandboxActivityInfos(resourceLoader));
            StartCoroutine(UpdateResizingAtEndOfFrame(defaultSandboxesListContainer.gameObject, defaultSandboxesListScrollRect,
                status.AllSandboxInDefaultConfigListScroll));
        }

        public void ConstructStartedSandboxList()
        {
            var aggregateActivities = new System.Collections.Generic.List<ActivityViewInfo>();

            foreach (var chapter in curriculum.Chapters)
            {
                foreach (var theme in chapter.Themes)
                {
                    foreach (var session in theme.Sessions)
                    {
                        foreach (var activity in session.Activities)
                        {
                            // Only sandbox activities whose fully qualified name has recorded
                            // progression are listed.
                            if (activity.ToolType == ActivityToolType.Sandbox && progressionStatusManager.HasProgression(activity.FullyQualifiedName()))
                            {
                                aggregateActivities.Add(new ActivityViewInfo(activity, session.GetHumanName(hubConfig)));
                            }
                        }
                    }
                }
            }
            // Grouping by tool gathers every session's use of the same sandbox tool into one
            // group.
            var knownActivities = aggregateActivities.GroupBy(aggregated =>
            {
                return aggregated.tool;
            }, aggregated => aggregated);

            startedSandbox.Create(knownActivities);
            // The scroll value is read when the list is built, after the builder has added its
            // cards.
            StartCoroutine(UpdateResizingAtEndOfFrame(startedSandboxesListContainer.gameObject,
                startedSandboxesListScrollRect,status.StartedSandboxListScroll));
        }
    }
}
