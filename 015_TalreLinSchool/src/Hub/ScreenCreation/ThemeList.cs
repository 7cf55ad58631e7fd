/*
 * Builds a list of collapsible themes, each opening to show its sessions as titled grids of small
 * activity cards. Create adds one container per theme, makes the theme title a toggle button,
 * disables the fitters and applies the open state that GetToggleState returns for the theme's
 * accumulated index; OnToggle receives that index on each click. Toggle fills a theme when it
 * opens and destroys its sessions when it closes, then sets the container heights by hand and
 * re-lays out every ancestor. Session titles may wrap, so FillTheme starts a coroutine per session
 * that estimates the line count, waits a frame for the real text height and, if the two differ,
 * redoes the padding and all heights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ThemeList : ScreenBuilderBase
    {
        private readonly HubConfig hubConfig;
        private readonly Func<ISessionInfo, Action> OnClick;
        private readonly Action<int> OnToggle;
        private readonly Func<int, bool> GetToggleState;

        /// <summary>
        /// MonoBehaviour that runs every FixGridWthTitle coroutine; it is set from the first theme
        /// button in Create and kept afterwards.
        /// </summary>
        private MonoBehaviour coroutineCaller;

        public ThemeList(ActivityViewManager activityViewManager,
            IViewInstantiator viewInstantiator,
            HubPresset presets,
            HubConfig hubConfig,
            StatusInfo.FromPath screenType,
            Action OnExit,
            Func<ISessionInfo, Action> OnClick,
            Action<int> OnToggle,
            Func<int, bool> GetToggleState) : base(activityViewManager, viewInstantiator, presets, screenType, OnExit)
        {
            this.hubConfig = hubConfig;
            this.OnClick = OnClick;
            this.OnToggle = OnToggle;
            this.GetToggleState = GetToggleState;
        }

        public void Create(List<ThemeAggregatedInfo> themeList)
        {
            ViewInstantiator.Clear(false);
            foreach (var theme in themeList)
            {
                var themeContainer = ViewInstantiator.AddContainer(presets.mainContainerPrefabForSession, theme.name,
                    theme.id);
                (themeContainer.parent.GetChild(0).GetChild(0).GetChild(0) as RectTransform).gameObject.SetActive(true);
                themeContainer.name = "Container " + theme.id;

                // The open state is stored and reported under this index rather than under the
                // theme id.
                var themeSlotIdx = theme.accumulatedThemeIdx;

                var themeButton = themeContainer.parent.GetChild(0).GetComponent<EventTrigger>();
                // Must be set before the Toggle call below, because opening a theme calls
                // FillTheme, which starts coroutines on it.
                coroutineCaller = coroutineCaller != null ? coroutineCaller : themeButton;
                var toggler = themeButton.transform.GetChild(1).GetChild(1) as RectTransform;
                // Per-theme value captured by the click lambda, together with themeSlotIdx and
                // themeContainer.
                var encapsulatedTheme = theme;
                if (themeButton != null)
                {
                    themeButton.MakeScrollableButtonInScrollRect(ViewInstantiator.ScrollRectComponent,
                        () => true,
                        () =>
                        {
                            // The index is reported first; the new state is the opposite of
                            // whether the container is active right now.
                            OnToggle(themeSlotIdx);
                            Toggle(!themeContainer.gameObject.activeSelf, themeContainer, toggler, encapsulatedTheme);
                        });
                }

                // Both fitters are off so the heights that Toggle sets by hand on the container
                // and its parent stay in place.
                themeContainer.GetComponent<ContentSizeFitter>().enabled = false;
                themeContainer.parent.GetComponent<ContentSizeFitter>().enabled = false;

                Toggle(GetToggleState(themeSlotIdx), themeContainer, toggler, theme);
            }
        }

        /// <summary>
        /// Sessions follow aggregatedSessions order; each becomes a titled grid sized by
        /// GetSessionHeight.
        /// </summary>
        private void FillTheme(RectTransform themeContainer, ThemeAggregatedInfo theme)
        {
            foreach (var lastModificationSession in theme.aggregatedSessions)
            {
                var session =
                    ViewInstantiator.AddSubContainer(presets.sessionWithTitlePrefab, themeContainer,
                        lastModificationSession.sessionInfo.GetHumanName(hubConfig)) as
                        RectTransform;

                session.name = lastModificationSession.sessionInfo.GetHumanName(hubConfig);

                // The second child holds the localized session title, which FixGridWthTitle
                // measures later.
                session.GetChild(1).GetComponent<Text>().text =
                    HubLocalizationUtility.GetSessionTitle(lastModificationSession.sessionInfo.Name);

                coroutineCaller.StartCoroutine(FixGridWthTitle(session, themeContainer));

                var hasSeparator = false;
                // Cards keep the order of Activities, so a Basic activity listed after an
                // Intermediate one lands after the separator; other advancement types get no card.
                foreach (var activity in lastModificationSession.sessionInfo.Activities)
                {
                    if (activity.AdvancementType == ActivityAdvancementType.Basic)
                    {
                        InstantiateSmallActivityCard(session, activity, ViewInstantiator);
                    }
                    else if (activity.AdvancementType == ActivityAdvancementType.Intermediate)
                    {
                        if (!hasSeparator)
                        {
                            // Only the separator prefab's first child is cloned into the grid.
                            Object.Instantiate(presets.cardSeparator.transform.GetChild(0).gameObject, session);
                            hasSeparator = true;
                        }

                        InstantiateSmallActivityCard(session, activity, ViewInstantiator);
                    }
                }

                // The session is clickable only if its prefab has an EventTrigger; OnClick is
                // called once here to build the action.
                var trigger = session.GetComponent<EventTrigger>();
                if (trigger != null)
                {
                    trigger.MakeScrollableButtonInScrollRect(ViewInstantiator.ScrollRectComponent, () => true,
                        OnClick(lastModificationSession.sessionInfo));
                }

                // The fitter is switched off so the computed height below sticks.
                session.GetComponent<ContentSizeFitter>().enabled = false;

                var sizeDelta = session.sizeDelta;
                sizeDelta.y = GetSessionHeight(session);
                session.sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// Runs on every click and once per theme in Create.
        /// </summary>
        private void Toggle(bool toOpen, RectTransform themeContainer, RectTransform toggler,
            ThemeAggregatedInfo themeAggregatedInfo)
        {
            if (toOpen && themeContainer.childCount == 0)
            {
                FillTheme(themeContainer, themeAggregatedInfo);
            }
            else if (!toOpen && themeContainer.childCount > 0)
            {
                themeContainer.DestroyChildren();
            }

            var theContainerGameObject = themeContainer.gameObject;
            theContainerGameObject.SetActive(toOpen);

            // Heights are read after filling and activation; a closed theme gets a content height
            // of 0, so its outer container shrinks to the title height.
            var titleHeight = GetThemeTitleHeight(themeContainer);
            var themeContentHeight = GetThemeContentHeight(themeContainer, toOpen);
            var sizeDelta = themeContainer.sizeDelta;
            sizeDelta.y = themeContentHeight;
            themeContainer.sizeDelta = sizeDelta;

            // The outer container is the theme container's parent and takes the title plus the
            // content height.
            var mainContainer = themeContainer.parent as RectTransform;
            sizeDelta = mainContainer.sizeDelta;
            sizeDelta.y = titleHeight + themeContentHeight;

            mainContainer.sizeDelta = sizeDelta;

            // Open themes colour a fixed image four levels above the arrow with shadowSession,
            // closed ones with shadowTitle.
            if (toOpen)
            {
                toggler.rotation = Quaternion.Euler(0, 0, -90);
                toggler.parent.parent.parent.parent.GetChild(0).GetChild(0).GetComponent<Image>().color =
                    presets.shadowSession;
            }
            else
            {
                toggler.rotation = Quaternion.identity;
                toggler.parent.parent.parent.parent.GetChild(0).GetChild(0).GetComponent<Image>().color =
                    presets.shadowTitle;
            }

            theContainerGameObject.SetActive(toOpen);
            // Canvases are updated before the layout groups recompute, so they see the new sizes.
            Canvas.ForceUpdateCanvases();

            themeContainer.GetComponent<LayoutGroup>().SetLayoutVertical();
            foreach (var layoutGroup in themeContainer.GetComponentsInParent<LayoutGroup>())
            {
                layoutGroup.SetLayoutVertical();
            }

            // Switching the fitter off and on makes it recompute the scroll content height.
            var contentSizer = ViewInstantiator.MainContainer.GetComponent<ContentSizeFitter>();
            contentSizer.enabled = false;
            contentSizer.enabled = true;
        }

        private IEnumerator FixGridWthTitle(RectTransform session, RectTransform themeContainer)
        {
            var sessionTitle = session.GetChild(1) as RectTransform;

            // The first guess assumes about 43 characters per line: a 90-character title gives 90
            // / 43.0 ≈ 2.09, so lineCount is 3 and the top padding is 37 × 3 = 111.
            var lineEstimate = (float) (sessionTitle.GetComponent<Text>().text.Length / 43.0);
            int lineCount = (int) lineEstimate + 1;
            var grid = session.GetComponent<GridLayoutGroup>();

            var padding = grid.padding;
            padding.top = 37 * lineCount;
            grid.padding = padding;

            // Waiting until the end of the frame lets the Text compute its real preferred height.
            yield return new WaitForEndOfFrame();

            // Measured lines use 34 units per line: a preferred height of 68 gives 2.0, so
            // lastLineCount is 3, which matches the guess, and nothing more is done.
            lineEstimate = LayoutUtility.GetPreferredHeight(sessionTitle) / 34f;
            int lastLineCount = (int) lineEstimate + 1;

            if (lastLineCount == lineCount)
            {
                yield break;
            }

            // Otherwise the padding is redone, and the session, theme and outer heights are
            // recomputed as in Toggle, treating the theme as open.
            padding.top = 37 * lastLineCount;
            grid.padding = padding;

            session.GetComponent<ContentSizeFitter>().enabled = false;
            var sizeDelta = session.sizeDelta;
            sizeDelta.y = GetSessionHeight(session);
            session.sizeDelta = sizeDelta;

            var titleHeight = GetThemeTitleHeight(themeContainer);
            var themeContentHeight = GetThemeContentHeight(themeContainer, true);
            sizeDelta = themeContainer.sizeDelta;
            sizeDelta.y = themeContentHeight;
            themeContainer.sizeDelta = sizeDelta;

            var mainContainer = themeContainer.parent as RectTransform;
            sizeDelta = mainContainer.sizeDelta;
            sizeDelta.y = titleHeight + themeContentHeight;

            mainContainer.sizeDelta = sizeDelta;
            Canvas.ForceUpdateCanvases();

            themeContainer.GetComponent<LayoutGroup>().SetLayoutVertical();
            foreach (var layoutGroup in themeContainer.GetComponentsInParent<LayoutGroup>())
            {
                layoutGroup.SetLayoutVertical();
            }

            var contentSizer = ViewInstantiator.MainContainer.GetComponent<ContentSizeFitter>();
            contentSizer.enabled = false;
            contentSizer.enabled = true;
        }

        private float GetSessionHeight(RectTransform session)
        {
            var grid = session.GetComponent<GridLayoutGroup>();

            // Row count at 12 cards per row after subtracting 3 from the child count, in integer
            // arithmetic: 15 children give 12 / 12 + 1 = 2 rows, and 14 give 11 / 12 + 1 = 1.
            // Fewer than 3 children also give 1, because C# integer division truncates toward
            // zero.
            float extraLineCauseTitle = (session.transform.childCount - 2 - 1) / 12 + 1;

            // For example, padding 111 + 10, 14 children, 1 row and a cell height of 100 give 121
            // + 14 + 100 = 235; the result never goes below 78.
            float result = Mathf.Max(
                grid.padding.top + grid.padding.bottom +
                session.transform.childCount +
                (extraLineCauseTitle) * grid.cellSize.y +
                (extraLineCauseTitle - 1) * grid.spacing.y, 78);

            return result;
        }

        /// <summary>
        /// A closed theme counts as height 0; an open one sums its session heights plus one spacing
        /// between each pair of sessions.
        /// </summary>
        private float GetThemeContentHeight(RectTransform theme, bool opened)
        {
            var result = 0f;
            if (opened)
            {
                // Iterating a Transform yields its direct children, each of which is taken as a
                // session.
                foreach (RectTransform session in theme)
                {
                    result += GetSessionHeight(session);
                }

                result += theme.GetComponent<VerticalLayoutGroup>().spacing * (theme.childCount - 1);
            }

            return result;
        }

        private float GetThemeTitleHeight(RectTransform theme)
        {
            // The title is the first child of the theme container's parent, and its current height
            // is returned.
            return (theme.parent.GetChild(0) as RectTransform).sizeDelta.y;
        }
    }
}
