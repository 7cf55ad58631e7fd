/*
 * Base for card thumbnails: SetContent stores a value, text and sprite, then calls Refresh, which
 * subclasses override to display them; the base Refresh does nothing.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Card.View
{
    public class CardThumbnailView : valrovia.ViewSystem.View
    {
        protected Sprite contentSprite;
        protected float contentValue;
        protected string contentText;

        public void SetContent(float contentValue, string contentText, Sprite contentSprite)
        {

            this.contentValue = contentValue;
            this.contentText = contentText;
            this.contentSprite = contentSprite;

            Refresh();
        }

        protected virtual void Refresh() { }

    }
}
