/*
 * Builds a grid of dot sprites for a multiplication. The multiplicand sets the columns (x) and the
 * multiplier sets the rows (y). SetSize clears the previous grid, sizes and recolors two tiled
 * background frames, and then spawns one dot per cell. The spawned dots are kept in a list that
 * the color, drag-speed and push methods iterate. Clear hides the frames and empties both the dot
 * container and that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public class DotsArray : MonoBehaviour
    {
        /// <summary>
        /// Names the side of the array where a dimension label sits. It is used by
        /// ArrayDimensionInfoBase to pick the position.
        /// </summary>
        public enum DotsArrayDimensionAnchor
        {
            CENTER,
            LEFT,
            DOWN,
            RIGHT,
            UP
        }

        public Vector2Int Size 
        { 
            get => size; 
            // SetSize takes the multiplier first, so y is passed before x.
            set => SetSize(value.y, value.x);
        }

        public Color DotsColor 
        {
            get => dotsColor;
            set => SetDotsColor(value);
        }

        public Color BackgroundColor 
        {
            get => backgroundColor;
            set => SetBackgroundColor(value);
        }

        public List<DotsDisplayerUnit> Dots => dots;

        [SerializeField] private Transform dotsContainer;
        [SerializeField] private Color dotsColor = Color.black;
        [SerializeField] private Color backgroundColor = Color.white;

        [SerializeField] private SpriteRenderer backgroundFrameBottom;
        [SerializeField] private SpriteRenderer backgroundFrameTop;

        [SerializeField] private DotsDisplayerUnit dotTemplate;

        
        private List<DotsDisplayerUnit> dots = new List<DotsDisplayerUnit>();
        private Vector2Int size = Vector2Int.zero;

        /// <summary>
        /// Clear runs first, so calling SetSize again rebuilds the grid instead of adding dots to
        /// the old one. The background color is reapplied after the resize.
        /// </summary>
        public void SetSize(int _multiplier, int _multiplicand)
        {
            size.x = _multiplicand;
            size.y = _multiplier;
            Clear();

            ResizeTileableBackground(_multiplier, _multiplicand);
            SetBackgroundColor(backgroundColor);

            SpawnDots(_multiplier, _multiplicand);
        }

        private void ResizeTileableBackground(int _multiplier, int _multiplicand)
        {
            backgroundFrameBottom.gameObject.SetActive(true);
            backgroundFrameTop.gameObject.SetActive(true);

            // For multiplier 3 and multiplicand 4, the bottom frame is 4 by 2.5 centered at
            // (1.5,1.25), covering y from 0 to 2.5. The top strip is 4 by 0.51 centered at
            // (1.5,2.75), overlapping the bottom frame slightly. The x centre of 1.5 lines up with
            // dots placed at x 0 to 3.
            backgroundFrameBottom.size = new Vector2(_multiplicand, _multiplier - 0.5f);
            backgroundFrameTop.size = new Vector2(_multiplicand, 0.51f);

            backgroundFrameTop.transform.localPosition = new Vector3((float)_multiplicand / 2 - 0.5f, _multiplier - 0.25f, 0);
            backgroundFrameBottom.transform.localPosition = new Vector3((float)_multiplicand / 2 - 0.5f, (float)_multiplier / 2 - 0.25f, 0);
        }

        /// <summary>
        /// The dots are added column by column, so the dot in column i and row j sits at list index
        /// i*_multiplier + j. A zero in either argument spawns no dots.
        /// </summary>
        private void SpawnDots(int _multiplier, int _multiplicand)
        {
            for (int i = 0; i < _multiplicand; i++)
            {
                for (int j = 0; j < _multiplier; j++)
                {
                    DotsDisplayerUnit dot = Instantiate(dotTemplate);
                    dot.transform.SetParent(dotsContainer);
                    // SetParent keeps the clone's world scale by default, so the local scale is
                    // reset to make each dot match the container's scale.
                    dot.transform.localScale = Vector3.one;
                    dot.transform.localPosition = new Vector3(i, j + 0.5f, 0);
                    // Clones are activated explicitly, so an inactive template still yields
                    // visible dots.
                    dot.gameObject.SetActive(true);

                    dot.SpriteRenderer.color = dotsColor;

                    dots.Add(dot);
                }
            }
        }

        public void SetDotsDragSpeed(Vector2 speed)
        {
            foreach (var dot in dots)
            {
                dot.SetDragSpeed(speed);
            }
        }

        public void PushDotsAwayFromPsoition(Vector2 position)
        {
            foreach (var dot in dots)
            {
                dot.PushAwayFrom(position);
            }
        }

        /// <summary>
        /// The color is stored as well as applied, so dots spawned by a later SetSize also use it.
        /// </summary>
        private void SetDotsColor(Color _color)
        {
            dotsColor = _color;
            foreach (var dot in dots)
            {
                dot.SpriteRenderer.color = dotsColor;
            }
        }

        /// <summary>
        /// The stored color is what SetSize reapplies after resizing the frames.
        /// </summary>
        private void SetBackgroundColor(Color _color)
        {
            backgroundColor = _color;
            backgroundFrameBottom.color = backgroundColor;
            backgroundFrameTop.color = backgroundColor;
        }

        public void Clear()
        {
            backgroundFrameBottom.gameObject.SetActive(false);
            backgroundFrameTop.gameObject.SetActive(false);

            dotsContainer.gameObject.ClearAllChild();
            // The list is emptied along with the container, so color and drag calls made later do
            // not reach dots from the previous grid.
            dots.Clear();
        }
    }
}
