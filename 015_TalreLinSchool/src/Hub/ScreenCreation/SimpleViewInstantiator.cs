/*
 * Implements the view-instantiator contract for flat screens. Cards are created from prefabs
 * through the Zenject instantiator, so their dependencies get injected, and each card is parented
 * into whatever container the caller passes. Init must run first, because every other member reads
 * the container, scroll rect and title bar it stores. Clicks are wired through a helper that takes
 * the parent scroll rect. Theme containers and sub-containers are not built here and come back as
 * null.
 */
using System;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IInstantiator = Zenject.IInstantiator;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class SimpleViewInstantiator : IViewInstantiator
    {
        protected IInstantiator instantiator;
        protected RectTransform container;
        protected ScrollRect parentScroll;
        /// <summary>
        /// May be null; title refreshes then do nothing, and Clear spares no child.
        /// </summary>
        private ITitleBar titleBar;

        RectTransform IViewInstantiator.MainContainer
        {
            get
            {
                return container;
            }
        }

        ScrollRect IViewInstantiator.ScrollRectComponent
        {
            get
            {
                return parentScroll;
            }
        }

        void IViewInstantiator.Init(IInstantiator instantiator, RectTransform container, ScrollRect parentScroll,
            ITitleBar titleBar)
        {
            this.instantiator = instantiator;
            this.container = container;
            this.parentScroll = parentScroll;
            this.titleBar = titleBar;
        }

        void IViewInstantiator.RefreshTitle(int chapterID, int themeID = 0, int sessionID = 0)
        {
            // Theme and session default to 0 when only a chapter is given.
            titleBar?.Refresh(chapterID, themeID, sessionID);
        }

        void IViewInstantiator.Clear(bool titleBarInside)
        {
            // The count passed is 1 only when a title bar exists and the caller reports it inside
            // the container; otherwise it is 0.
            container.DestroyChildren((titleBar != null && titleBarInside) ? 1 : 0);
        }

        RectTransform IViewInstantiator.AddCard(RectTransform container, GameObject prefab, string name,
            string description, string overlay, Sprite icon, int stars, Action OnClick,
            Action<CardConfigurator> AddMoreConfiguration)
        {
            return BasicAddCard(container, prefab, name, description, overlay, icon, stars, OnClick,
                AddMoreConfiguration);
        }

        /// <summary>
        /// Virtual, so a subclass can change how a card is built while AddCard keeps routing
        /// through this method.
        /// </summary>
        protected virtual RectTransform BasicAddCard(RectTransform container, GameObject prefab, string name,
            string description, string overlay, Sprite icon, int stars, Action OnClick,
            Action<CardConfigurator> AddMoreConfiguration)
        {
            // The card is stretched to all four corners of the given container with a centred
            // pivot.
            var card =
                instantiator.InstantiatePrefab(prefab)
                    .AddRectransform(container, RectTransformAnchorPosition.StretchFourCorners,
                        RectTransformPivotPosition.MiddleMiddle);

            var trigger = card.GetComponent<EventTrigger>();

            // Cards without an EventTrigger stay non-interactive, and OnClick is then ignored.
            if (trigger)
            {
                trigger.MakeScrollableButtonInScrollRect(parentScroll, () => true, OnClick);
                card.gameObject.AddComponent<ActionComponent>().action = OnClick;
            }

            // The prefab must carry a CardConfigurator; all five base fields are set before the
            // extra configuration hook runs.
            var configurator = card.GetComponent<CardConfigurator>();
            configurator.Icon = icon;
            configurator.Stars = stars;
            configurator.Description = description;
            configurator.Name = name;
            configurator.OverlayText = overlay;

            // Runs last, so it can overwrite any of the values set above.
            AddMoreConfiguration?.Invoke(configurator);

            return card;
        }

        /// <summary>
        /// This instantiator builds no theme or session containers; callers of either method get
        /// null.
        /// </summary>
        RectTransform IViewInstantiator.AddContainer(GameObject prefab, string title, string index)
        {
            return null;
        }

        RectTransform IViewInstantiator.AddSubContainer(GameObject prefab, RectTransform container, string index)
        {
            return null;
        }
    }
}
