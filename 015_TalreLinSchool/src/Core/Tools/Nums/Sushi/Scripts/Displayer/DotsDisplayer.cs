/*
 * Shows a product as a grid of coloured dots over a stretchable background. It reuses the column
 * layout, guide lines and dimension texts of BlockDisplayer but not its quads or result text.
 * Compute clears the view, resizes the background, spawns one dot per cell, adds guides and texts,
 * then subscribes to the draggable's touch events. While dragging, each dot's spring target
 * follows the displayer's per-frame movement; it returns to zero when the drag ends, and a click
 * pushes every dot away from the touch point.
 */
using TalreLin.School.Activities.Time_Sandbox;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class DotsDisplayer : BlockDisplayer
    {
        /// <summary>
        /// Colour per digit, indexed 0 to 10 by SpawnDots.
        /// </summary>
        private readonly string[] colorsForDigits = new string[] { "000000ff", "8366b9ff", "ffb400ff", "ff0000ff", "8eb200ff", "bab4aeff", "ff6000ff", "00a8ffff", "ff7dd3ff", "8f5449ff", "000000ff" };

        [SerializeField] private SpriteRenderer backgroundFrameBottom;
        [SerializeField] private SpriteRenderer backgroundFrameTop;
        [SerializeField] private DotsDisplayerUnit dotTemplate;
        [SerializeField] private DraggableSushi draggable;

        /// <summary>
        /// Dots of the current layout. The handlers iterate this list, so Clear empties it along
        /// with the scene children.
        /// </summary>
        private readonly List<DotsDisplayerUnit> dots = new List<DotsDisplayerUnit>();

        private Vector2 positionLastFrame;
        private Vector2 deltaPosition;
        private Camera mainCamera;

        #region MONO_BEHAVIOURS
        private void Awake() => mainCamera = Camera.main;
        #endregion // MONO_BEHAVIOURS

        public override void Compute(int _multiplier, int _multiplicand)
        {
            this.Clear();

            ResizeTileableBackground(_multiplier, _multiplicand);
            SpawnDots(_multiplier, _multiplicand);

            this.CreateGuidelines(_multiplier, _multiplicand);
            this.ShowDimensionTexts(_multiplier, _multiplicand);

            AddClickDragListeners();

            if (onViewRefreshed != null) onViewRefreshed(this, _multiplier, _multiplicand);
        }


        /// <summary>
        /// Columns span x -0.5 to multiplicand - 0.5, so both frames are centred at multiplicand/2
        /// - 0.5. The bottom frame is multiplier - 0.5 tall and centred at multiplier/2 - 0.25,
        /// covering y 0 to multiplier - 0.5. The top strip, 0.51 tall at multiplier - 0.25, covers
        /// the rest with a slight overlap.
        /// </summary>
        private void ResizeTileableBackground(int _multiplier, int _multiplicand)
        {
            backgroundFrameBottom.gameObject.SetActive(true);
            backgroundFrameTop.gameObject.SetActive(true);

            backgroundFrameBottom.size = new Vector2(_multiplicand, _multiplier - 0.5f);
            backgroundFrameTop.size = new Vector2(_multiplicand, .51f );
            backgroundFrameTop.transform.localPosition = new Vector3(_multiplicand/2f - 0.5f, _multiplier - .25f, 0);
            backgroundFrameBottom.transform.localPosition = new Vector3(_multiplicand / 2f - 0.5f, _multiplier/2f - .25f, 0);
        }

        private void SpawnDots(int _multiplier, int _multiplicand)
        {
            // Rows at or above the last full ten take the colour of the remainder digit. Rows
            // below keep the template colour unless the multiplier is 10 or less. For 23, rows 20
            // to 22 use index 3; for 7, every row uses index 7; for 10, no row reaches 10, so all
            // rows use index 10.
            int baseUnit = _multiplier % 10;
            int nbTenDot = Mathf.FloorToInt(_multiplier / 10f);
            for ( int i = 0; i < _multiplicand; ++i)
            {
                for( int j = 0; j < _multiplier; ++j)
                {
                    DotsDisplayerUnit newDot = Instantiate(dotTemplate);

                    newDot.transform.SetParent(this.m_Root.transform);
                    newDot.transform.localScale = Vector3.one;
                    newDot.transform.localPosition = new Vector3(i, j + 0.5f, 0);

                    newDot.gameObject.SetActive(true);

                    if (j >= (nbTenDot * 10)) newDot.SpriteRenderer.color = colorsForDigits[baseUnit].HexaToColor32();
                    else if(_multiplier <= 10) newDot.SpriteRenderer.color = colorsForDigits[_multiplier].HexaToColor32();

                    this.dots.Add(newDot);
                }
            }
        }

        void Update()
        {
            // Previous minus current position, scaled by the frame time, so the value points
            // against the displayer's movement.
            this.deltaPosition = (positionLastFrame - (Vector2)transform.position) * Time.deltaTime;
            this.positionLastFrame = transform.position;
        }

        private void OnSushiDragged(Touchable touchable)
        {
            foreach (var dot in this.dots)
            {
                dot.SetDragSpeed(this.deltaPosition);
            }
        }

        private void OnSushiDraggedEnd(Touchable touchable)
        {
            foreach (var dot in this.dots)
            {
                dot.SetDragSpeed(Vector2.zero);
            }
        }

        private void OnSushiClicked(Touchable touchable)
        {
            Vector3 clickWorldPosition = mainCamera.ScreenToWorldPoint(touchable.GetMyTouchPosition());
            foreach (var dot in this.dots)
            {
                dot.PushAwayFrom(clickWorldPosition);
            }
        }

        /// <summary>
        /// Hides the background frames, runs BlockDisplayer's clearing and drops the handlers, so
        /// no dot from the cleared layout reacts to touches.
        /// </summary>
        public override void Clear()
        {
            this.backgroundFrameBottom.gameObject.SetActive(false);
            this.backgroundFrameTop.gameObject.SetActive(false);

            base.Clear();
            
            this.RemoveClickDragListeners();
            this.dots.Clear();
        }

        #region EVENT
        private void AddClickDragListeners()
        {
            // Removing first keeps repeated Compute calls from subscribing the handlers twice;
            // removing a handler that is not subscribed does nothing.
            this.RemoveClickDragListeners();
            draggable.m_DraggedTch += OnSushiDragged;
            draggable.m_DraggedEndTch += OnSushiDraggedEnd;
            draggable.m_ClickedUpTch += OnSushiClicked;
        }

        private void RemoveClickDragListeners()
        {
            draggable.m_DraggedTch -= OnSushiDragged;
            draggable.m_DraggedEndTch -= OnSushiDraggedEnd;
            draggable.m_ClickedUpTch -= OnSushiClicked;
        }

        private void OnDestroy()
        {
            this.RemoveClickDragListeners();
        }
        #endregion // EVENT
    }
}
