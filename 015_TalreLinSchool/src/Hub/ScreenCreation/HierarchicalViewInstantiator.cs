/*
 * View instantiator that builds containers, sub-containers and cards in either a full-size or a
 * small-card layout, chosen once in the constructor. Full-size cards go through the base
 * SimpleViewInstantiator. Small cards are made here without name, description or overlay text.
 * Labels are found by fixed child indices of the instantiated prefab, so each prefab's hierarchy
 * must match those paths.
 */
using System;
using TalreLin.School.Core.Curriculum;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class HierarchicalViewInstantiator : SimpleViewInstantiator, IViewInstantiator
    {
        private readonly bool smallCard;

        public HierarchicalViewInstantiator(bool smallCard)
        {
            this.smallCard = smallCard;
        }

        protected override RectTransform BasicAddCard(RectTransform container, GameObject prefab, string name,
            string description, string overlay, Sprite icon, int stars, Action OnClick,
            Action<CardConfigurator> AddMoreConfiguration)
        {
            if (!smallCard)
            {
                return base.BasicAddCard(container, prefab, name, description, overlay, icon, stars,OnClick, AddMoreConfiguration);
            }
            else
            {
                // Small cards get only the click handling, the icon, the star count and the extra
                // configuration; the name, description and overlay arguments are not used.
                var card = instantiator.InstantiatePrefab(prefab).AddRectransform(container);
                var configurator = card.GetComponent<CardConfigurator>();

                if (OnClick != null)
                {
                    var button = card.GetComponent<EventTrigger>();
                    if (button != null)
                    {
                        // The condition always returns true, so the click entries are added
                        // whenever the card has an EventTrigger. Without one, the card gets no
                        // click handling.
                        button.MakeScrollableButtonInScrollRect(parentScroll, () => true, OnClick);
                    }
                }
                if (icon != null)
                {
                    configurator.Icon = icon;
                }
                configurator.Stars = stars;

                if (AddMoreConfiguration != null)
                {
                    AddMoreConfiguration(configurator);
                }

                return card;
            }
        }

        RectTransform IViewInstantiator.AddContainer(GameObject prefab, string title, string index)
        {
            var container = instantiator.InstantiatePrefab(prefab).AddRectransform(this.container);
            if (smallCard)
            {
                // A small-card container prefab needs child 1 → child 0, with the title text under
                // its child 1 → child 0 and the index text under its child 0 → child 0.
                var child = container.GetChild(1).GetChild(0);
                child.GetChild(1).GetChild(0).GetComponent<Text>().text = title;
                child.GetChild(0).GetChild(0).GetComponent<Text>().text = index;
                // Cards then go into child 1 → child 1 instead of the container root.
                return container.GetChild(1).GetChild(1) as RectTransform;
            }
            else
            {
                // In the full-size layout the title text sits at child 0 → child 0, and cards are
                // added directly to the container.
                container.GetChild(0).GetChild(0).GetComponent<Text>().text = title;
                return container;
            }
        }

        RectTransform IViewInstantiator.AddSubContainer(GameObject prefab, RectTransform container,
            string index)
        {
            var subContainer = instantiator.InstantiatePrefab(prefab).AddRectransform(container);
            
            // The child-count checks let a small-card sub-container prefab with no label pass
            // through unlabelled. Full-size sub-containers never get an index.
            if (smallCard && subContainer.childCount>0  && subContainer.GetChild(0).childCount > 0)
            {
                subContainer.GetChild(0).GetChild(0).GetComponent<Text>().text = index;
            }
            return subContainer;
        }
    }
}
