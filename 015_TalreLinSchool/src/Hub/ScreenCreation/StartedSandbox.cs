/*
 * Lays out sandbox activities grouped by a string key: one titled container per group, holding a
 * grid of activity cards whose fourth child shows the session ID. In fixed mode each grid is
 * filled at once and its arrow is hidden. In collapsable mode the title becomes a button, and the
 * grid's cards exist only while it is open. The open state is reported through OnToggle and read
 * back through GetToggleState for each group key, so both are called whenever collapsable is true.
 * Grid heights are computed by hand from the GridLayoutGroup settings, with the ContentSizeFitter
 * switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class StartedSandbox : ScreenBuilderBase
    {
        /// <summary>
        /// Fixed at construction; decides whether Create wires any toggling at all.
        /// </summary>
        private readonly bool collapsable;
        private Action<string> OnToggle;
        private Func<string, bool> GetToggleState;

        public StartedSandbox(ActivityViewManager activityViewManager,
            IViewInstantiator viewInstantiator,
            HubPresset presets,
            StatusInfo.FromPath screenType,
            Action OnExit,
            bool collapsable = false,
            Action<string> OnToggle = null,
            Func<string, bool> GetToggleState = null) : base(
            activityViewManager, viewInstantiator, presets, screenType, OnExit)
        {
            this.collapsable = collapsable;
            this.OnToggle = OnToggle;
            this.GetToggleState = GetToggleState;
        }

        public void Create(IEnumerable<IGrouping<string, ActivityViewInfo>> activityGroups)
        {
            // True asks the instantiator to spare a title bar that sits inside the list.
            ViewInstantiator.Clear(true);

            foreach (var activityGroup in activityGroups)
            {
                var themeContainer =
                    ViewInstantiator.AddContainer(presets.mainContainerPrefab, activityGroup.Key, "");
                // The grid sub-container sits inside the group container and is what gets filled
                // and emptied.
                var configurationContainer =
                    ViewInstantiator.AddSubContainer(presets.quizGroupContainerPrefab, themeContainer, "") as
                        RectTransform;

                // The group container's first child is taken as the title, and the title's second
                // child as the arrow that rotates on open.
                var title = themeContainer.GetChild(0) as RectTransform;
                var toggler = title.GetChild(1) as RectTransform;

                if (!collapsable)
                {
                    toggler.gameObject.SetActive(false);
                    FillActivity(configurationContainer, activityGroup);
                }
                else
                {
                    // Reuses an EventTrigger already on the title or adds one, so the title is
                    // clickable whatever the prefab carries.
                    var trigger = title.GetComponent<EventTrigger>() ?? title.gameObject.AddComponent<EventTrigger>();
                    if (trigger != null)
                    {
                        trigger.MakeScrollableButtonInScrollRect(ViewInstantiator.ScrollRectComponent, () => true,
                            () =>
                            {
                                // The key is reported before the flip; the new state is the
                                // opposite of whether the grid is active right now.
                                OnToggle(activityGroup.Key);
                                Toggle(!configurationContainer.gameObject.activeSelf, configurationContainer, toggler,
                                    activityGroup);
                            });
                    }

                    // The grid starts hidden with its fitter off; the stored state then decides
                    // whether Toggle fills and shows it.
                    configurationContainer.gameObject.SetActive(false);
                    configurationContainer.GetComponent<ContentSizeFitter>().enabled = false;
                    Toggle(GetToggleState(activityGroup.Key), configurationContainer, toggler, activityGroup);
                }
            }
        }

        /// <summary>
        /// Cards follow the group's enumeration order.
        /// </summary>
        private void FillActivity(RectTransform configurationContainer, IGrouping<string, ActivityViewInfo> activityGroup)

        {
            foreach (var activityViewInfo in activityGroup)
            {
                var instance = InstantiateActivityCard(configurationContainer, activityViewInfo.activity, ViewInstantiator);
                // Each card is expected to have a Text on its fourth child.
                instance.GetChild(3).GetComponent<Text>().text = activityViewInfo.sessionID;
            }

            // The fitter is switched off so it does not overwrite the hand-computed height set
            // below.
            configurationContainer.GetComponent<ContentSizeFitter>().enabled = false;
            var sizeDelta = configurationContainer.sizeDelta;
            sizeDelta.y = GetConfigurationHeight(configurationContainer);
            configurationContainer.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Opening an empty grid fills it and closing a filled one destroys its cards, so cards
        /// exist only while open; opening an already filled grid keeps its cards.
        /// </summary>
        private void Toggle(bool toOpen, RectTransform configurationContainer, RectTransform toggler,
            IGrouping<string, ActivityViewInfo> activityGroup)
        {
            if (toOpen && configurationContainer.childCount == 0)
            {
                FillActivity(configurationContainer, activityGroup);
            }
            else if (!toOpen && configurationContainer.childCount > 0)
            {
                configurationContainer.DestroyChildren();
            }

            configurationContainer.gameObject.SetActive(toOpen);

            // The arrow turns -90 degrees about z when open and returns to no rotation when
            // closed.
            toggler.rotation = toOpen ? Quaternion.Euler(0, 0, -90) : Quaternion.identity;

            // Canvases are updated first so the layout groups see the new children and active
            // state.
            Canvas.ForceUpdateCanvases();

            configurationContainer.GetComponent<LayoutGroup>().SetLayoutVertical();
            // Layout is redone from the grid up through every ancestor layout group, so the height
            // change reaches the outer list.
            foreach (var layoutGroup in configurationContainer.GetComponentsInParent<LayoutGroup>())
            {
                layoutGroup.SetLayoutVertical();
            }

            // Enabling the main container's fitter lets the scroll content take on the new total
            // height.
            ViewInstantiator.MainContainer.GetComponent<ContentSizeFitter>().enabled = true;
        }

        private float GetConfigurationHeight(RectTransform configurationContainer)
        {
            var layout = configurationContainer.GetComponent<GridLayoutGroup>();
            // Ceiling division for the row count: 7 cards with a constraint of 3 give 7 / 3 = 2,
            // and since 2 × 3 < 7, rows becomes 3.
            var rows = configurationContainer.childCount / layout.constraintCount;
            if (rows * layout.constraintCount < configurationContainer.childCount)
            {
                rows++;
            }

            // Continuing the example, the height is 3 cell heights plus 2 spacings plus the top
            // and bottom padding; constraintCount is treated as cards per row.
            return rows * layout.cellSize.y + (rows - 1) * layout.spacing.y + layout.padding.top +
                   layout.padding.bottom;
        }
    }
}
