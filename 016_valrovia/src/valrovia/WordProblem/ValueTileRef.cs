/*
 * Snaps a tile to places on its group's compare row while the tile is resized. On each resize step
 * it tries, in order, alignment with tiles, with a fraction and with the group line, and shows a
 * ghost preview of the first match. When the resize ends, the tile is tweened to that width and
 * position. In tile mode the tile may also take the sum of the spanned values.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(ValueTileBase))]
    public class ValueTileRef : MonoBehaviour
    {
        private ValueTileBase currentTile;

        private ResizeGhost resizeGhost;

        /// <summary>
        /// True only while the latest resize step found an alignment; ResizeToRefTileValue acts
        /// only then.
        /// </summary>
        private bool canApply;

        [SerializeField]
        private float applyDist;

        private AlignTileMode alignMode;

        /// <summary>
        /// Index range in the compare list plus width and centre x, as found by TileAlignUtility
        /// and used when snapping and applying.
        /// </summary>
        private int alignStartIndex;
        private int alignEndIndex;

        private ValueTileBase alignTargetTile;

        private float alignSizeX;
        private float alignPosX;

        public event Action onApplyRefValueAction;

        private void Awake()
        {
            currentTile = GetComponent<ValueTileBase>();

            resizeGhost = FindObjectOfType<ResizeGhost>();
        }

        private void Start()
        {
            currentTile.onResizeAction += CurrentTileResize;
            currentTile.onResizeEndAction += ResizeToRefTileValue;
        }

        private void CurrentTileResize()
        {
            // Static brackets are never snapped.
            if (currentTile is ValueBracket && (currentTile as ValueBracket).IsStatic)
                return;

            if (currentTile.CurrentGroup == null)
            {
                canApply = false;
                resizeGhost.Hide();
                return;
            }

            TileLine l = currentTile.CurrentGroup.GetCompareLine(currentTile);

            if (l == null)
            {
                canApply = false;
                resizeGhost.Hide();
                return;
            }
            
            List<ValueTileBase> compareList = l.list;
            canApply = ResizeAlign(compareList);

            if (!canApply)
                resizeGhost.Hide();
        }

        private bool ResizeAlign(List<ValueTileBase> compareList)
        {
            // check tile to tile
            alignMode = AlignTileMode.Tile;
            bool result = TileAlignUtility.CheckAlignToTiles(currentTile, compareList, applyDist, 
                out alignStartIndex, out alignEndIndex, 
                out alignSizeX, out alignPosX);

            // check tile to fraction
            if (!result)
            {
                alignMode = AlignTileMode.Fraction;
                result = TileAlignUtility.CheckAlignToFraction(currentTile, compareList, applyDist,
                    out alignStartIndex, out alignEndIndex, 
                    out alignSizeX, out alignPosX, out alignTargetTile);
            }

            // check first group line
            if (!result)
            {
                alignMode = AlignTileMode.GroupLine;
                result = TileAlignUtility.AlignToGroupLine(currentTile, compareList, applyDist,
                    out alignSizeX, out alignPosX);
            }

            if (result)
                resizeGhost.Show(alignSizeX, new Vector2(alignPosX, currentTile.AnchorPos.y));

            return result;
        }

        private void ResizeToRefTileValue()
        {
            if (!canApply)
                return;
            
            // The resize handler is unhooked around the snap, so any onResizeAction it raises
            // doesn't rerun alignment and clear canApply.
            currentTile.onResizeAction -= CurrentTileResize;
            currentTile.Resize(alignSizeX, new Vector2(alignPosX, currentTile.AnchorPos.y), 0.1f);
            currentTile.onResizeAction += CurrentTileResize;

            ApplyValue(currentTile.CurrentGroup.GetCompareLine(currentTile).list);
        }

        /// <summary>
        /// Applies a value for a given index range and mode without resizing, with the resize
        /// handler unhooked meanwhile.
        /// </summary>
        public void ApplyValue(List<ValueTileBase> compareList, int startIndex, int endIndex, AlignTileMode mode)
        {
            currentTile.onResizeAction -= CurrentTileResize;
            alignStartIndex = startIndex;
            alignEndIndex = endIndex;
            alignMode = mode;

            ApplyValue(compareList);

            currentTile.onResizeAction += CurrentTileResize;
        }

        private void ApplyValue(List<ValueTileBase> compareList)
        {
            canApply = false;
            resizeGhost.Hide();

            // Only Tile mode assigns a value; the other modes apply size alone, yet
            // onApplyRefValueAction still fires.
            switch (alignMode)
            {
                case AlignTileMode.Tile:
                    ApplyTileValue(compareList);
                    break;
                default:
                    break;
            }

            onApplyRefValueAction?.Invoke();
        }

        /// <summary>
        /// Nothing is assigned when a spanned tile isn't stuck on both sides or shares a non-empty
        /// name with this tile. A tile that already has a value keeps it. Otherwise it gets the
        /// sum, e.g. 1 and 2 give "3", or an empty value when any spanned tile isn't numeric.
        /// </summary>
        private void ApplyTileValue(List<ValueTileBase> compareList)
        {
            // check same as compare
            for (int i = alignStartIndex; i <= alignEndIndex; i++)
            {
                ValueTileBase t = compareList[i];

                if (!t.IsStickLeftRight())
                    return;

                string n = t.ModelVar.Name;

                if (!string.IsNullOrEmpty(n) && currentTile.ModelVar.Name == n)
                    return;
            }

            // apply value
            if (string.IsNullOrEmpty(currentTile.ModelVar.Value))
            {
                int? v = 0;
                for (int i = alignStartIndex; i <= alignEndIndex; i++)
                {
                    int? num = compareList[i].ModelVar.ToNumber();

                    if (num == null)
                    {
                        v = null;
                        break;
                    }

                    v += num.Value;
                }

                currentTile.ModelVar.SetValue(v == null ? "" : v.Value.ToString());
            }
        }
    }
}
