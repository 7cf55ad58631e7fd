/*
 * Lets the user drag out a new block beside an existing one, on the side set by anchor. SetSushi
 * picks the source block and clears the preview. SetCursorPosition turns a world point into
 * dimensions and moves and shows the sushiDisplayer preview. Validate then instantiates a copy of
 * the source with those dimensions at the preview position and raises OnSushiCreated.
 * sushiDimensions holds x along the multiplicand and y along the multiplier, so it is passed to
 * SetValues as (y, x).
 */
using System.Collections;
using UnityEngine;
using Zenject;
using System;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiDragCreatorTool : MonoBehaviour, ISushiCreator
    {
        #region FIELDS
        [Inject] DiContainer instantiator;

        public enum ToolAnchor { LEFT, DOWN, RIGHT, UP };

        [SerializeField] private ToolAnchor anchor = ToolAnchor.RIGHT;
        [SerializeField] private Sushi currentSushi;

        /// <summary>
        /// Zero on either axis means there is no valid block to preview or create.
        /// </summary>
        [SerializeField] private Vector2Int sushiDimensions = Vector2Int.zero;
        [SerializeField] private Sushi sushiDisplayer;
        /// <summary>
        /// Gap in world units between the source block and the new one.
        /// </summary>
        [SerializeField] private float border = 1f;

        #endregion

        #region EVENTS

        public event Action<Sushi> OnSushiCreated;

        #endregion

        #region PUBLIC

        /// <summary>
        /// Reset runs before the source is replaced. With a null sushi the division flag is left as
        /// it was, and SetCursorPosition needs a non-null block set first.
        /// </summary>
        public void SetSushi(Sushi sushi)
        {
            Reset();
            currentSushi = sushi;
            if (currentSushi)
            {
                sushiDisplayer.DivisionMode = currentSushi.DivisionMode;
            }
        }

        public void SetCursorPosition(Vector3 worldPosition)
        {
            sushiDimensions = GetDimensionsFromCursorPosition(worldPosition);
            sushiDisplayer.SetValues(sushiDimensions.y, sushiDimensions.x);
            sushiDisplayer.transform.position = GetDisplayerPosition(currentSushi, sushiDimensions);
            sushiDisplayer.gameObject.SetActive(sushiDimensions.y > 0 && sushiDimensions.x > 0);
        }

        /// <summary>
        /// The block is created on the coroutine's first step, before its single yield; the preview
        /// is not reset afterwards.
        /// </summary>
        public IEnumerator Validate()
        {
            if (currentSushi != null && sushiDimensions.x > 0 && sushiDimensions.y > 0)
            {
                Sushi newSushi = null;
                newSushi = instantiator.InstantiatePrefabForComponent<Sushi>(currentSushi);
                newSushi.SetValues(sushiDimensions.y, sushiDimensions.x);
                newSushi.transform.position = GetDisplayerPosition(currentSushi, sushiDimensions);
                OnSushiCreated?.Invoke(newSushi);
            }
            yield return null;
        }

        public void Reset()
        {
            sushiDisplayer.SetValues(0, 0);
            sushiDisplayer.gameObject.SetActive(false);
            sushiDimensions = Vector2Int.zero;
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// UP and RIGHT offset by the source's own extent plus border. DOWN and LEFT offset by the
        /// new block's size plus border, so its far edge lands border away. Example: with the
        /// source at x 0, multiplicand 3 and border 1, RIGHT gives x 4, and LEFT with size.x 2
        /// gives x -3.
        /// </summary>
        private Vector3 GetDisplayerPosition(Sushi sushi, Vector2Int size)
        {
            Vector3 pos = sushi.transform.position;
            switch (anchor)
            {
                case ToolAnchor.UP:
                    pos.y += sushi.Multiplier + border;
                    break;
                case ToolAnchor.DOWN:
                    pos.y -= size.y + border;
                    break;
                case ToolAnchor.RIGHT:
                    pos.x += sushi.Multiplicand + border;
                    break;
                case ToolAnchor.LEFT:
                    pos.x -= size.x + border;
                    break;
            }

            return pos;
        }

        /// <summary>
        /// The cursor must be past the border on the anchor side and within the source's span on
        /// the other axis. The shared side takes the source's dimension, and the other is the
        /// rounded distance past the border. Example for RIGHT: source at (0, 0), multiplicand 3,
        /// multiplier 2, border 1 and cursor (6.4, 1) give (2, 2); cursor (4.3, 1) rounds to 0.
        /// </summary>
        private Vector2Int GetDimensionsFromCursorPosition(Vector3 position)
        {
            Vector2Int sushiDimensions = Vector2Int.zero;
            Vector3 sushiTransformPosition = currentSushi.transform.position;

            switch (anchor)
            {
                case ToolAnchor.UP:
                    if (position.y > (sushiTransformPosition.y + currentSushi.Multiplier + border) && position.x >= sushiTransformPosition.x && position.x <= sushiTransformPosition.x + currentSushi.Multiplicand)
                    {
                        sushiDimensions.x = currentSushi.Multiplicand;
                        sushiDimensions.y = Mathf.Max(0, Mathf.RoundToInt(position.y - (sushiTransformPosition.y + currentSushi.Multiplier + border)));
                    }
                    break;
                case ToolAnchor.DOWN:
                    if (position.y < (sushiTransformPosition.y - border) && position.x >= sushiTransformPosition.x && position.x <= sushiTransformPosition.x + currentSushi.Multiplicand)
                    {
                        sushiDimensions.x = currentSushi.Multiplicand;
                        // Below the border the distance is negative, so the rounded value is
                        // negated inside Max; a cursor at y -3.6 with source y 0 and border 1
                        // gives 3.
                        sushiDimensions.y = Mathf.Max(0, Mathf.RoundToInt(position.y - (sushiTransformPosition.y - border)) * -1);
                    }
                    break;
                case ToolAnchor.RIGHT:
                    if (position.x > (sushiTransformPosition.x + currentSushi.Multiplicand + border) && position.y >= sushiTransformPosition.y && position.y <= sushiTransformPosition.y + currentSushi.Multiplier)
                    {
                        sushiDimensions.x = Mathf.Max(0, Mathf.RoundToInt(position.x - (sushiTransformPosition.x + currentSushi.Multiplicand + border)));
                        sushiDimensions.y = currentSushi.Multiplier;
                    }
                    break;
                case ToolAnchor.LEFT:
                    if (position.x < (sushiTransformPosition.x - border) && position.y >= sushiTransformPosition.y && position.y <= sushiTransformPosition.y + currentSushi.Multiplier)
                    {
                        sushiDimensions.x = Mathf.Max(0, Mathf.RoundToInt(position.x - (sushiTransformPosition.x - border)) * -1);
                        sushiDimensions.y = currentSushi.Multiplier;
                    }
                    break;
            }

            if (sushiDimensions.x == 0 || sushiDimensions.y == 0)
            {
                sushiDimensions = Vector2Int.zero;
            }

            return sushiDimensions;
        }
        #endregion
    }
}
