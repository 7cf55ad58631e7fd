/*
 * Holds linked value tiles as one draggable group, laid out in rows, and AddTileToLine re-sorts
 * the rows top to bottom whenever it opens a new one. Init, AddTile, AddTileStaticFracion and
 * Slice file tiles into rows and link them to their row neighbours, and InitTile routes each
 * tile's resize, destroy and value events back to the group. Resize fits the group rect around all
 * tiles. CompareResult checks that spans lined up across two rows agree in value, and shows an
 * error sign and colour when they don't. Dragging moves the group rect and shifts every tile by
 * the same anchored delta.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.MultWario;

namespace VALROVIA.WordProblem
{
    /// <summary>
    /// IsDragging and IsDeleted, used by Move, EndMove and Trash, are inherited from the base
    /// class.
    /// </summary>
    public class ValueTileGroup : Trashable
    {
        /// <summary>
        /// The normal colour of the drag button is read from its Image in Awake and replaced by
        /// SetColor. The error colour is shown over it without changing this value.
        /// </summary>
        public Color CurrentColor { get; private set; }
        public RectTransform RectTransform { get; private set; }
        /// <summary>
        /// Centre and size of the group rect as last computed by Resize; Move also refreshes
        /// AnchorPos while dragging.
        /// </summary>
        public Vector2 AnchorPos { get; private set; }
        public Vector2 SizeDelta { get; private set; }

        public List<ValueTileBase> TileList { get; private set; }
        /// <summary>
        /// Rows of tiles; Resize and IsFirstLine treat index 0 as the top row. AddTileToLine first
        /// takes a tile out of its old row, so a tile filed through it sits in one row, and
        /// GetCurrentLine returns the first row that holds it.
        /// </summary>
        public List<TileLine> TileLines { get; private set; }

        private TileGroupDragBtn dragButton;
        private Image buttonImage;
        /// <summary>
        /// Set while the error colour is shown, so SetColor doesn't tween over it.
        /// </summary>
        private bool isErrorShow;

        [SerializeField]
        private ErrorSign errorSign;
        [SerializeField]
        private Color errorColor;

        /// <summary>
        /// Pointer position minus group position at drag start, so the same grab point stays under
        /// the pointer.
        /// </summary>
        private Vector2 moveOffset;

        public event Action onMoveAction;
        public event Action<ValueTileGroup> onClickedAction;
        public event Action onDestroyAction;

        private void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
            TileList = new List<ValueTileBase>();
            TileLines = new List<TileLine>();

            dragButton = GetComponentInChildren<TileGroupDragBtn>();
            // The drag button's Image carries both the normal and the error colour of the group.
            buttonImage = dragButton.GetComponent<Image>();

            CurrentColor = buttonImage.color;
        }

        /// <summary>
        /// Only an empty group is set up; any later call returns without change. Both tiles are
        /// subscribed and listed, the new tile is filed relative to the target and optionally
        /// tweened into place, and then the group is sized and checked.
        /// </summary>
        public void Init(ValueTileBase _tile, LinkTarget _target, bool _autoAdjust = true)
        {
            if (TileList.Count > 0)
                return;

            InitTile(_tile);
            TileList.Add(_tile);

            InitTile(_target.tile);
            TileList.Add(_target.tile);

            AddTileToLine(_tile, _target);

            if (_autoAdjust)
                AdjustTilePos(_tile, _target);

            Resize();

            CompareResult();
        }

        public void AddTile(ValueTileBase _tile, LinkTarget _target)
        {
            // A tile already in the group is not subscribed again, which would double its event
            // handlers; it is only moved and re-filed.
            if (!TileList.Contains(_tile))
            {
                TileList.Add(_tile);
                InitTile(_tile);
            }

            AdjustTilePos(_tile, _target);
            AddTileToLine(_tile, _target);

            Resize();

            CompareResult();
        }

        /// <summary>
        /// Adds a bracket whose width is the tile's MinSize and whose left edge lines up with the
        /// tile's left edge. A tile new to the group gets a row of its own. The bracket joins the
        /// first row that doesn't hold the tile, or a new row appended at the end without
        /// re-sorting.
        /// </summary>
        public void AddTileStaticFracion(ValueTile _tile, ValueBracket _fraction)
        {
            if (!TileList.Contains(_tile))
            {
                InitTile(_tile);
                TileList.Add(_tile);

                TileLine l = new TileLine();
                l.Add(_tile);
                TileLines.Add(l);
            }

            InitTile(_fraction);
            TileList.Add(_fraction);

            TileLine currentLine = GetCompareLine(_tile);

            if (currentLine != null)
            {
                currentLine.Add(_fraction);
                currentLine.Sort();
            }
            else
            {
                currentLine = new TileLine();
                currentLine.Add(_fraction);
                TileLines.Add(currentLine);
            }

            // The row index picks the side: the bracket sits one tile height above when its row is
            // first, else one below. E.g. tile left 0, MinSize 60, y 100, height 40 and row index
            // 1 give centre (30, 60).
            int index = TileLines.IndexOf(currentLine);

            float size = _tile.MinSize;
            Vector2 pos = new Vector2(_tile.LeftPoint.x + (size / 2f),
                _tile.AnchorPos.y + (index < 1 ? _tile.SizeDelta.y : -_tile.SizeDelta.y));
            _fraction.Resize(size, pos, 0.1f);
        }

        /// <summary>
        /// Swaps a tile for its pieces in the same row. The old tile is unhooked first, the pieces
        /// are subscribed, filed and linked, and then the old tile is detached and dropped from its
        /// row and the list. The tile must also be in a row, because currentLine is used without a
        /// null check.
        /// </summary>
        public void Slice(ValueTile _tile, ValueTile[] slicedTiles)
        {
            if (!TileList.Contains(_tile))
                return;

            TileLine currentLine = GetCurrentLine(_tile);

            RemoveTileActions(_tile);
            foreach (ValueTile tile in slicedTiles)
            {
                InitTile(tile);
                TileList.Add(tile);
                currentLine.Add(tile);
            }
            currentLine.Sort();

            // Links are set after sorting, so each piece links to the tiles that end up next to
            // it.
            foreach (ValueTile tile in slicedTiles)
            {
                int index = currentLine.list.IndexOf(tile);
                if (index > 0)
                    tile.SetLinkedLRTile(currentLine.list[index - 1], LinkTileSide.Left);
                if (index < currentLine.list.Count - 1)
                    tile.SetLinkedLRTile(currentLine.list[index + 1], LinkTileSide.Right);
            }

            _tile.SetGroup(null);
            RemoveTileInLine(_tile);
            TileList.Remove(_tile);

            CompareResult();
        }

        /// <summary>
        /// Gives tile the width target.sizeX and places it next to the target. It uses a 0.1 s
        /// tween, and resizes only when the width differs, otherwise it just moves the tile. For
        /// Left and Right the centre is half a width from target.startPointX, on the target's y.
        /// E.g. startPointX 100 and sizeX 40 give x 120 for Left and x 80 for Right.
        /// </summary>
        private void AdjustTilePos(ValueTileBase tile, LinkTarget target)
        {
            float halfSizeX = target.sizeX / 2f;
            if (target.linkSide == LinkTileSide.Left || target.linkSide == LinkTileSide.Right)
            {
                float pos = target.startPointX +
                    (target.linkSide == LinkTileSide.Left ? halfSizeX : -halfSizeX);
                if (tile.SizeDelta.x != target.sizeX)
                {
                    tile.Resize(target.sizeX, new Vector2(pos, target.tile.AnchorPos.y), 0.1f);
                }
                else
                {
                    tile.SetAnchorPos(new Vector2(pos, target.tile.AnchorPos.y), 0.1f);
                }
            }
            else
            {
                TileLine currentLine = GetCurrentLine(target.tile);

                // Vertical links place the tile one tile height from the target row. TopLeft and
                // TopRight subtract the height and the bottom sides add it, e.g. target y 100 and
                // height 40 with TopLeft give y 60.
                float y = target.tile.AnchorPos.y +
                    (target.linkSide == LinkTileSide.TopLeft || target.linkSide == LinkTileSide.TopRight ? -tile.SizeDelta.y : tile.SizeDelta.y);

                Vector2 pos;
                // Right-hand sides put the centre half a width left of startPointX; the others put
                // it half a width right of it.
                if (target.linkSide == LinkTileSide.TopRight || target.linkSide == LinkTileSide.BottomRight)
                    pos = new Vector2(target.startPointX - halfSizeX, y);
                else
                    pos = new Vector2(target.startPointX + halfSizeX, y);

                if (tile.SizeDelta.x != target.sizeX)
                {
                    tile.Resize(target.sizeX, pos, 0.1f);
                }
                else
                {
                    tile.SetAnchorPos(pos, 0.1f);
                }
            }
        }

        /// <summary>
        /// Files tile into a row and links it to its neighbours. Left and Right keep it in the
        /// target's row, which is created around the target when missing. Vertical links send it to
        /// another row, or to a new one.
        /// </summary>
        private void AddTileToLine(ValueTileBase tile, LinkTarget target)
        {
            RemoveTileInLine(tile);

            TileLine currentLine = GetCurrentLine(target.tile);
            if (currentLine == null)
            {
                currentLine = new TileLine();
                currentLine.Add(target.tile);
                TileLines.Add(currentLine);
            }

            // For vertical links, every bracket in the target's row is told to compare toward the
            // inverted link side. The destination then becomes the first row that doesn't hold the
            // target.
            if (target.linkSide != LinkTileSide.Left && target.linkSide != LinkTileSide.Right)
            {
                foreach (ValueTileBase t in currentLine.list)
                {
                    if (t is ValueBracket)
                    {
                        ((ValueBracket)t).SetCompareSide(target.linkSide.Invert());
                    }
                }
                currentLine = GetCompareLine(target.tile);
            }

            if (currentLine != null)
            {
                currentLine.Add(tile);
            }
            else
            {
                currentLine = new TileLine();
                currentLine.Add(tile);
                TileLines.Add(currentLine);

                // Rows are re-sorted by the y of their first tile, highest first, so index 0 stays
                // the top row that Resize and IsFirstLine rely on.
                TileLines = TileLines.OrderByDescending((TileLine l) => { return l.list[0].AnchorPos.y; }).ToList();
            }

            currentLine.Sort();

            // Only the added tile's own left and right links are set, from its place in the sorted
            // row.
            if (currentLine.list.Count > 1)
            {
                int index = currentLine.list.IndexOf(tile);
                if (index > 0)
                    tile.SetLinkedLRTile(currentLine.list[index - 1], LinkTileSide.Left);
                if (index < currentLine.list.Count - 1)
                    tile.SetLinkedLRTile(currentLine.list[index + 1], LinkTileSide.Right);
            }
        }

        /// <summary>
        /// An emptied row is dropped, since Resize and CheckTilesValue read list[0] of rows.
        /// </summary>
        private void RemoveTileInLine(ValueTileBase _tile)
        {
            TileLine currentLine = GetCurrentLine(_tile);
            if (currentLine == null)
                return;

            currentLine.Remove(_tile);
            if (currentLine.list.Count < 1)
                TileLines.Remove(currentLine);
        }

#region Tile Action

        /// <summary>
        /// Any resize refits the group rect, a destroyed tile is removed from the group, and value
        /// changes and resize end rerun the check. The error is hidden while a resize is in
        /// progress. RemoveTileActions must undo exactly this set of handlers.
        /// </summary>
        private void InitTile(ValueTileBase _tile)
        {
            _tile.SetGroup(this);
            _tile.onResizeAction += Resize;
            _tile.onDestroyAction += RemoveTile;
            _tile.ModelVar.OnValueChange += CompareResult;
            _tile.onStartResizeAction += HideError;
            _tile.onResizeEndAction += CompareResult;
        }

        private void RemoveTileActions(ValueTileBase _tile)
        {
            _tile.onResizeAction -= Resize;
            _tile.onDestroyAction -= RemoveTile;
            _tile.ModelVar.OnValueChange -= CompareResult;
            _tile.onStartResizeAction -= HideError;
            _tile.onResizeEndAction -= CompareResult;
        }
#endregion Tile Action

        /// <summary>
        /// Also runs as each tile's destroy handler. The row and index are read before
        /// RemoveTileInLine changes them. The tile must be in a row, since currentLine is not
        /// null-checked.
        /// </summary>
        public void RemoveTile(ValueTileBase _tile)
        {
            if (!TileList.Contains(_tile))
                return;

            RemoveTileActions(_tile);

            TileLine currentLine = GetCurrentLine(_tile);
            int index = currentLine.list.IndexOf(_tile);

            _tile.SetGroup(null);
            RemoveTileInLine(_tile);
            TileList.Remove(_tile);

            // After removal, index is the first tile that was right of the removed one. Those
            // tiles slide left to close the gap and are relinked, but only when a left neighbour
            // exists; removing a row's first tile moves nothing.
            if (index > 0 && index < currentLine.list.Count)
            {
                float size = 0;
                float posX = 0;
                for (int i = index; i < currentLine.list.Count; i++)
                {
                    ValueTileBase t = currentLine.list[i];
                    // Each shifted tile is centred at the previous tile's right edge plus the widths
                    // of the tiles shifted before it and half its own width, e.g. widths 40 and 60
                    // after edge 100 give centres 120 and 170.
                    size += t.SizeDelta.x / 2f;
                    posX = currentLine.list[index - 1].RightPoint.x + size;
                    size += t.SizeDelta.x / 2f;
                    t.SetAnchorPos(new Vector2(posX, t.AnchorPos.y), 0.1f);
                    
                    t.SetLinkedLRTile(currentLine.list[i - 1], LinkTileSide.Left);
                }
            }

            CompareResult();
            Resize();
        }

        /// <summary>
        /// Dissolves a group that is down to one tile: the tile is unhooked, detached and kept, and
        /// only the group object is destroyed. A group with more tiles is left alone.
        /// </summary>
        public void AutoDetroy()
        {
            if (TileList.Count > 1)
                return;

            ValueTileBase tile = TileList[0];
            RemoveTileActions(tile);
            tile.onResizeEndAction -= CompareResult;
            tile.SetGroup(null);
            TileList.Remove(tile);

            Destroy();
        }

        /// <summary>
        /// The width spans the leftmost LeftPoint to the rightmost RightPoint of all tiles. The
        /// height is the top row's first tile height times the row count, measured down from that
        /// tile's top. E.g. top 100, height 40 and 2 rows give bottom 20, height 80 and centre y
        /// 60. At least one row must exist.
        /// </summary>
        private void Resize()
        {
            float leftPoint = float.MaxValue;
            float rightPoint = float.MinValue;

            foreach (ValueTileBase t in TileList)
            {
                if (t.LeftPoint.x < leftPoint)
                    leftPoint = t.LeftPoint.x;

                if (t.RightPoint.x > rightPoint)
                    rightPoint = t.RightPoint.x;
            }

            ValueTileBase topTile = TileLines[0].list[0];
            Vector2 leftTop = new Vector2(leftPoint, topTile.TopPoint.y);
            Vector2 rightBottom = new Vector2(rightPoint, topTile.TopPoint.y - (topTile.SizeDelta.y * TileLines.Count));

            SizeDelta = new Vector2(rightBottom.x - leftTop.x, leftTop.y - rightBottom.y);
            AnchorPos = (leftTop + rightBottom) * 0.5f;

            // Tweens start only when the bounds changed, so repeated calls with the same bounds
            // start none.
            if (RectTransform.sizeDelta != SizeDelta)
                RectTransform.DOSizeDelta(SizeDelta, 0.15f).SetEase(Ease.OutBack);

            if (RectTransform.anchoredPosition != AnchorPos)
                RectTransform.DOAnchorPos(AnchorPos, 0.15f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Moves every tile to the end of its parent's child order, then the group, so the group
        /// ends up after its tiles.
        /// </summary>
        internal void BringToFront()
        {
            foreach (ValueTileBase t in TileList)
            {
                t.transform.SetAsLastSibling();
            }

            transform.SetAsLastSibling();
        }

        public void StartMove(Vector2 pos)
        {
            moveOffset = pos - new Vector2(transform.position.x, transform.position.y);
        }

        /// <summary>
        /// Nothing moves until the target is at least 0.2 world units from the group's position;
        /// the call that crosses that distance only starts the drag. While dragging, the group is
        /// placed in world space and its anchored-position change is added to each tile with zero
        /// duration, so the tiles move in step.
        /// </summary>
        public void Move(Vector2 pos)
        {
            Vector2 target = pos - moveOffset;

            if (!IsDragging)
            {
                if (Vector2.Distance(transform.position, target) >= 0.2f)
                    IsDragging = true;

                return;
            }

            Vector2 startAnchorPos = RectTransform.anchoredPosition;

            transform.position = new Vector3(target.x, target.y, transform.position.z);

            AnchorPos = RectTransform.anchoredPosition;

            Vector2 move = RectTransform.anchoredPosition - startAnchorPos;

            foreach (ValueTileBase tile in TileList)
            {
                tile.SetAnchorPos(tile.AnchorPos + move, 0f);
            }

            // Raised only on calls that actually shifted the group.
            onMoveAction?.Invoke();
        }

        /// <summary>
        /// A press that never crossed the drag distance counts as a click and raises
        /// onClickedAction; a drag simply ends.
        /// </summary>
        public void EndMove()
        {
            if (IsDragging)
                IsDragging = false;
            else
                onClickedAction?.Invoke(this);
        }

        /// <summary>
        /// Null when the tile is in no row, true when it is in the top row.
        /// </summary>
        public bool? IsFirstLine(ValueTileBase tile)
        {
            TileLine l = GetCurrentLine(tile);

            if (l == null)
                return null;

            return TileLines.IndexOf(l) == 0;
        }

        public TileLine GetCurrentLine(ValueTileBase tile)
        {
            foreach (TileLine l in TileLines)
            {
                if (l.list.Contains(tile))
                    return l;
            }

            return null;
        }

        /// <summary>
        /// Returns the first row that doesn't hold the tile, which is the other row when there are
        /// two. Returns null when no row lacks the tile.
        /// </summary>
        public TileLine GetCompareLine(ValueTileBase tile)
        {
            foreach (TileLine l in TileLines)
            {
                if (!l.list.Contains(tile))
                    return l;
            }

            return null;
        }

        private void CompareResult()
        {
            if (CheckTilesValue())
                HideError();
            else
                ShowError();
        }

        private void ShowError()
        {
            errorSign.Show();
            ShowErrorColor(true);
        }

        private void HideError()
        {
            errorSign.Hide();
            ShowErrorColor(false);
        }

        private void ShowErrorColor(bool b)
        {
            isErrorShow = b;
            Color targetColor = b ? errorColor : CurrentColor;
            if (buttonImage.color != targetColor)
                buttonImage.DOColor(targetColor, 0.1f);
        }

        /// <summary>
        /// Fewer than two rows pass outright. Otherwise each numeric tile in every row is checked
        /// by three rules against the first row that isn't its own, and the first failure fails the
        /// group. Non-numeric tiles are skipped.
        /// </summary>
        private bool CheckTilesValue()
        {
            if (TileLines.Count < 2)
                return true;

            foreach (TileLine l in TileLines)
            {
                TileLine compareLine = GetCompareLine(l.list[0]);
                foreach (ValueTileBase tile in l.list)
                {
                    if (tile.ModelVar.ToNumber() != null)
                    {
                        if (!CheckSingle(tile, compareLine.list))
                            return false;

                        if (!CheckFraction(tile, compareLine.list))
                            return false;

                        if (!CheckList(tile, compareLine.list))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check tile and aling with other tiles (example 2=>1+1)
        /// </summary>
        private bool CheckSingle(ValueTileBase currentTile, List<ValueTileBase> compareList)
        {
            // minIndex is the compare tile whose left edge is within 1 unit of the current tile's
            // left edge, and maxIndex the one whose right edge matches; on duplicates the later
            // index wins. E.g. a 2 over 0..100 against 1s at 0..50 and 50..100 gives indexes 0 and
            // 1, sum 2, so it passes.
            int minIndex = -1;
            int maxIndex = -1;

            for (int i = 0; i < compareList.Count; i++)
            {
                ValueTileBase t = compareList[i];

                if (Mathf.Abs(t.LeftPoint.x - currentTile.LeftPoint.x) < 1f)
                    minIndex = i;

                if (Mathf.Abs(t.RightPoint.x - currentTile.RightPoint.x) < 1f)
                    maxIndex = i;
            }

            if (minIndex >= 0 && maxIndex >= 0)
            {
                int result = 0;
                for (int i = minIndex; i <= maxIndex; i++)
                {
                    ValueTileBase t = compareList[i];
                    int? value = t.ModelVar.ToNumber();

                    // A spanned tile that isn't stuck on both sides or isn't numeric makes this
                    // rule pass without comparing.
                    if (!t.IsStickLeftRight() || value == null)
                        return true;

                    result += value.Value;
                }

                if (currentTile.ModelVar.ToNumber().Value != result)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check tile and aling with fraction (example 2 => 6/3)
        /// </summary>
        private bool CheckFraction(ValueTileBase currentTile, List<ValueTileBase> compareList)
        {
            // Only compare tiles with a Multiplicator above 1 take part. The first of them with no
            // numeric value ends the check as passed, and any later ones are skipped.
            List<ValueTileBase> list = compareList.Where((ValueTileBase t) => { return t.ModelVar.Multiplicator > 1;}).ToList();

            foreach (ValueTileBase f in list)
            {
                int? result = f.ModelVar.ToNumber();

                if (result == null)
                    return true;

                int minIndex = -1;
                int maxIndex = -1;
                // pieceSize is the width of one part; a width of 90 split into 3 gives part edges at 0,
                // 30, 60 and 90 from the left.
                float pieceSize = f.SizeDelta.x / f.ModelVar.Multiplicator;

                for (int i = 0; i <= f.ModelVar.Multiplicator; i++)
                {
                    float left = f.LeftPoint.x + (pieceSize * i);

                    if (Mathf.Abs(left - currentTile.LeftPoint.x) < 1f)
                        minIndex = i;

                    if (Mathf.Abs(left - currentTile.RightPoint.x) < 1f)
                        maxIndex = i;
                }

                // A right edge matching part edge 0 spans nothing, so maxIndex must be above 0,
                // and a span covering every part isn't checked here. E.g. value 6 in 3 parts over
                // width 90 with a tile at 30..90 gives range 2 and target 4.
                if (minIndex >= 0 && maxIndex > 0)
                {
                    int range = maxIndex - minIndex;

                    if (range != f.ModelVar.Multiplicator)
                    {
                        // The value is multiplied before dividing, so only a target that is not a
                        // whole number is rounded down.
                        int targetValue = (result.Value * range) / f.ModelVar.Multiplicator;

                        if (currentTile.ModelVar.ToNumber().Value != targetValue)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check tile and aling with other line (example 2+1=>1+2)
        /// </summary>
        private bool CheckList(ValueTileBase currentTile, List<ValueTileBase> compareList)
        {
            // Compares a run on the current row with a run on the compare row that starts at the
            // same left edge. Both rows need at least two tiles, and some compare tile's left edge
            // must be within 1 unit of the current tile's left edge.
            List<ValueTileBase> currentLine = GetCurrentLine(currentTile).list;

            if (currentLine.Count < 2 || compareList.Count < 2)
                return true;

            int currentLineIndex = currentLine.IndexOf(currentTile);

            int minIndex = -1;
            int maxIndex = -1;

            for (int i = 0; i < compareList.Count; i++)
            {
                ValueTileBase t = compareList[i];

                if (Mathf.Abs(t.LeftPoint.x - currentTile.LeftPoint.x) < 1f)
                    minIndex = i;
            }

            if (minIndex < 0)
                return true;

            // result sums the current tile and every tile after it in its row, and a tile that
            // isn't stuck on both sides or isn't numeric makes the rule pass. maxIndex ends at the
            // compare tile matched by the right edge of the last run tile that has a match.
            int result = 0;
            for (int i = currentLineIndex; i < currentLine.Count; i++)
            {
                ValueTileBase t = currentLine[i];
                int? value = t.ModelVar.ToNumber();

                if (!t.IsStickLeftRight() || value == null)
                    return true;

                result += value.Value;

                for (int j = minIndex; j < compareList.Count; j++)
                {
                    if (Mathf.Abs(compareList[j].RightPoint.x - t.RightPoint.x) < 1f)
                    {
                        maxIndex = j;
                        break;
                    }
                }
            }

            // E.g. a row 2,1 over 0..90 against a row 1,2 over 0..90: the right edges meet at 90
            // and both sums are 3, so it passes. Without any right-edge match the rule passes.
            if (maxIndex >= 0)
            {
                int compareResult = 0;
                for (int i = minIndex; i <= maxIndex; i++)
                {
                    int? value = compareList[i].ModelVar.ToNumber();

                    if (value == null)
                        return true;

                    compareResult += value.Value;
                }

                return result == compareResult;
            }

            return true;
        }

        /// <summary>
        /// Left finds the compare-row tile whose left edge lies nearest to, and strictly left of,
        /// the tile's left edge. Right finds the nearest right edge that lies strictly to its
        /// right. Other sides, no candidate, or no compare row give null.
        /// </summary>
        public ValueTileBase GetClosestCompareTile(ValueTileBase tile, LinkTileSide side)
        {
            TileLine l = GetCompareLine(tile);
            if (l == null)
                return null;

            List<ValueTileBase> compareList = l.list;
            ValueTileBase target = null;
            float shortestDist = float.MaxValue;

            foreach (ValueTileBase t in compareList)
            {
                switch (side)
                {
                    case LinkTileSide.Left:
                        if (t.LeftPoint.x >= tile.LeftPoint.x)
                            break;

                        float distL = Mathf.Abs(tile.LeftPoint.x - t.LeftPoint.x);

                        if (distL < shortestDist)
                        {
                            target = t;
                            shortestDist = distL;
                        }
                        break;
                    case LinkTileSide.Right:
                        if (t.RightPoint.x <= tile.RightPoint.x)
                            break;

                        float distR = Mathf.Abs(t.RightPoint.x - tile.RightPoint.x);

                        if (distR < shortestDist)
                        {
                            target = t;
                            shortestDist = distR;
                        }
                        break;
                }
            }

            return target;
        }

        /// <summary>
        /// Trash current group
        /// </summary>
        public override void Trash()
        {
            // Ignored while dragging or once deleted. After the group is destroyed, each tile has
            // RemoveTile unhooked before it is destroyed, so its destruction doesn't call back
            // into the group; a copy of TileList is iterated.
            if (IsDragging || IsDeleted)
                return;

            Destroy();

            // destroy all tiles in group
            foreach (ValueTileBase t in TileList.ToList())
            {
                t.onDestroyAction -= RemoveTile;
                t.DestroyObject();
            }
        }

        /// <summary>
        /// Marks the group deleted so Trash won't run again, notifies listeners, and squashes the
        /// width to zero over 0.05 s. The object is destroyed after 0.1 s, after the tween has
        /// ended.
        /// </summary>
        private void Destroy()
        {
            IsDeleted = true;
            onDestroyAction?.Invoke();
            transform.DOScale(new Vector3(0f, 1f, 1f), 0.05f);
            Destroy(this.gameObject, 0.1f);
        }

        /// <summary>
        /// While the error colour is shown, the new colour is only stored, and HideError later
        /// tweens to it through ShowErrorColor.
        /// </summary>
        internal void SetColor(Color color)
        {
            CurrentColor = color;

            if (isErrorShow || buttonImage.color == CurrentColor)
                return;

            buttonImage.DOColor(CurrentColor, 0.1f);
        }
    }
}
