using UnityEngine;
using UnityEngine.UI;

using Zenject;

namespace TalreLin.School.Hub.ScreenCreation
{
    /// <summary>
    /// Builds hub screens of containers and cards.
    /// </summary>
    public interface IViewInstantiator
    {
        /// <summary>
        /// Give all the CardConfigurator wanted
        /// </summary>
        RectTransform MainContainer { get; }

        /// <summary>
        /// This scrollrect will be controlled to change total postion correctly
        /// If you have multiple scroll rect that overlap, will be ok because you have only height changes and only and y view
        /// </summary>
        ScrollRect ScrollRectComponent { get; }

        /// <summary>
        /// Call before use; it sets the container, scroll and title bar.
        /// </summary>
        void Init(IInstantiator instantiator, RectTransform container, ScrollRect parentScroll, Customizable.ITitleBar title = null);

        /// <summary>
        /// titleBarInside defaults to false.
        /// </summary>
        void Clear(bool titleBarInside = false);

        /// <summary>
        /// If title bar was relocated outside ignore this information
        /// </summary>
        void RefreshTitle(int chapterID, int themeID = 0, int sessionID = 0);



        /// <summary>
        /// Containers are added, then sub containers and cards inside them.
        /// </summary>
        RectTransform AddContainer(GameObject prefab, string title, string index);

        RectTransform AddSubContainer(GameObject prefab, RectTransform container, string index);

        /// <summary>
        /// Optional card fields default to empty; stars -1 means no count given;
        /// AddMoreConfiguration receives the CardConfigurator.
        /// </summary>
        RectTransform AddCard(RectTransform container, GameObject prefab, string name = "", string description = "", string overlay = "", Sprite icon = null, int stars = -1, System.Action OnClick = null, System.Action<CardConfigurator> AddMoreConfiguration = null);
    }
}
