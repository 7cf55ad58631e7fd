/*
 * Leaf node view that shows one token as UI Text and measures its preferred size from the font's
 * glyph metrics.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valrovia.ExpressionViewer
{
    public class ExpressionTokenView : ExpressionNodeView
    {
        [SerializeField] private Text text;

        public override string Token
        {
            get => text.text;
            set
            {
                // The setter also renames the GameObject after the token, and it writes through
                // the Text property, which finds the component lazily.
                gameObject.name = value;
                Text.text = value;
            }
        }

        protected Text Text => text = text ?? GetComponentInChildren<Text>();

        #region ExpressionNodeView

        public override void Accept(IExpressionViewVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion ExpressionNodeView

        #region ILayoutElement

        /// <summary>
        /// Width is the sum of the glyph advances and height is the tallest glyph, both at the
        /// Text's font size and style. For two glyphs advancing 10 and 12, the width is 22.
        /// Characters are requested into the font texture first so that GetCharacterInfo can find
        /// them, and a character still missing throws. An empty string leaves the size at zero.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            preferredSize = Vector2.zero;
            text.font.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
            for (var i = 0; i < text.text.Length; i++)
            {
                var character = text.text[i];
                CharacterInfo characterInfo = new CharacterInfo();
                if (text.font.GetCharacterInfo(character, out characterInfo, text.fontSize, text.fontStyle))
                {
                    // Modify preferredSize based on this new characterInfo
                    preferredSize.x += characterInfo.advance;
                    preferredSize.y = Mathf.Max(preferredSize.y, characterInfo.glyphHeight);
                }
                else
                {
                    throw new System.NullReferenceException($"Impossible to retrieve character info for '{character.ToString()}");
                }
            }
        }

        /// <summary>
        /// Left empty because the horizontal pass already sets both axes.
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
        }

        #endregion ILayoutElement
    }
}
