/*
 * Runs the tile editor of a word problem scene. It spawns value tiles, brackets and tile groups
 * through the injection container, subscribes to their events, and keeps every tile in TileList.
 * Tiles sharing a model variable name are kept in step for value and color. While a tile is
 * dragged, DragTile runs on each move: it pulls the tile out of its group once, finds the nearest
 * link point with GetClosestTile, and has ShowLinkGhost compute a preview in linkTarget and
 * canLinkToSide. On release, linkTile reads that state to join the tile to a group, removes the
 * emptied old group and applies values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.WordProblem
{
    public class WorldProblemMain : MonoBehaviour
    {
        /// <summary>
        /// Found on the same GameObject in Awake and used to play the link sound on a successful
        /// drop.
        /// </summary>
        SoundMain soundMain;
        [Serializable] public class Settings
        {
            public ValueTile		tilePrefab;
            public ValueBracket		bracketPrefab;
            public ValueTileGroup	tileGroupPrefab;
        }

        /// <summary>
        /// The binding is optional, but every Spawn method reads its prefabs, so spawning needs a
        /// Settings instance bound.
        /// </summary>
        [InjectOptional] Settings settings;
        [Inject] DiContainer injector;

        /// <summary>
        /// Largest distance between link points that still allows a link; farther than this,
        /// dragging shows no ghost.
        /// </summary>
        [SerializeField] float					linkDist = 60;
        /// <summary>
        /// Preview ghosts used in turn; ShowLinkGhost hides the current one and moves to the next.
        /// </summary>
        [SerializeField] LinkTileGhost[]		linkTileGhosts;
        [SerializeField] TileValueEditor		tileEditor;
        [SerializeField] TileGroupEditor		groupEditor;
        [SerializeField] Transform				tileParent;
        [SerializeField] Transform				tileGroupParent;

        public List<ValueTileBase> TileList { get; private set; }
        int ghostIndex;
        /// <summary>
        /// The three linkClosest fields are written by GetClosestTile on each drag step and read
        /// right after by DragTile and ShowLinkGhost.
        /// </summary>
        LinkTileSide	linkClosestSide;
        int				linkClosestPart;
        float			linkClosestDist;
        /// <summary>
        /// Target of the pending link, reused across drags; Refresh is called when no tile is in
        /// reach.
        /// </summary>
        LinkTarget		linkTarget = new LinkTarget();
        /// <summary>
        /// Group the dragged tile was removed from; it is set on the first drag step and passed to
        /// AutoDetroy when the tile is dropped.
        /// </summary>
        ValueTileGroup	lastTileGroup;
        /// <summary>
        /// Outcome of the last preview; linkTile joins the tile only when this is true.
        /// </summary>
        bool			canLinkToSide;
        bool			canApplyValue;

        public bool ShowResult { get; private set; }

        void Awake()
        {
            TileList = new List<ValueTileBase>();
            soundMain = GetComponent<SoundMain>();
        }

        public void HideAllEditor()
        {
            tileEditor.Hide();
            groupEditor.Hide();
        }

        private void ShowTileEditor(ValueTileBase tile)
        {
            tileEditor.Show(tile);
            groupEditor.Hide();
        }

        private void ShowGroupEditor(ValueTileGroup group)
        {
            groupEditor.Show(group);
            tileEditor.Hide();
        }

        public void SetShowResult(bool b)
        {
            // Stores the flag so the UI can toggle it, then pushes it to every tile.
            ShowResult = b;
            foreach (var tile in TileList)
            {
                tile.ShowTileResult(b);
            }
        }

        // What happens is: we create the tile from this prefab
        public ValueTile SpawnTile()
        {
			var tile = injector.InstantiatePrefabForComponent<ValueTile>(settings.tilePrefab);
			tile.transform.SetParent(tileParent, false);
            tile.onMoveAction += DragTile;
            // The click handler is attached after 0.1 seconds, so a click in that first moment
            // does not open the editor.
            StartCoroutine(AddOpenEditorActionCoroutine(tile));
            tile.OnValueChange += SetTileValues;
            tile.OnNameChange += SetTileValueByName;
            tile.onChangeColorAction += SetValueTileColor;
            tile.onMoveEndAction += linkTile;
            tile.onDestroyAction += RemoveTile;

            tile.onInitFractionBracket += InitTileFractionBracket;
            
			// AddTile skips tiles already listed, so each tile appears in TileList once.
			AddTile(tile);
            return tile;
        }

        public ValueBracket SpawnBracket()
        {
			var b = injector.InstantiatePrefabForComponent<ValueBracket>(settings.bracketPrefab);
			b.transform.SetParent(tileParent, false);
            b.onMoveAction += DragTile;
            StartCoroutine(AddOpenEditorActionCoroutine(b));
            b.onMoveEndAction += linkTile;
            b.onDestroyAction += RemoveTile;
            AddTile(b);
            return b;
        }

        IEnumerator AddOpenEditorActionCoroutine(ValueTileBase tile)
        {
            yield return new WaitForSeconds(0.1f);
            tile.onClickedAction += ShowTileEditor;
        }

        public ValueTileGroup SpawnTileGroup()
        {
			var tileGroup = injector.InstantiatePrefabForComponent<ValueTileGroup>(settings.tileGroupPrefab);
			tileGroup.transform.SetParent(tileGroupParent, false);
            // Groups are not added to TileList, so they take no part in link searches; they only
            // open their editor on click.
            tileGroup.onClickedAction += ShowGroupEditor;
            return tileGroup;
        }

        /// <summary>
        /// Pushes the changed tile's model variable to every other tile with the same name; an
        /// empty name links nothing. With tiles named x, x and y, editing one x updates the other x
        /// only.
        /// </summary>
        private void SetTileValues(ValueTileBase _tile)
        {
            if (string.IsNullOrEmpty(_tile.ModelVar.Name))
                return;
            foreach (var tile in TileList)
            {
                if (tile != _tile && tile.ModelVar.Name == _tile.ModelVar.Name)
                {
                    tile.ApplyModelVariable(_tile.ModelVar);
                }
            }
        }

        /// <summary>
        /// Works in the opposite direction to SetTileValues: a tile given an existing name takes
        /// the value and color of the first other tile with that name, in TileList order.
        /// </summary>
        private void SetTileValueByName(ValueTileBase _tile)
        {
            if (string.IsNullOrEmpty(_tile.ModelVar.Name))
                return;
            foreach (var tile in TileList)
            {
                if (tile != _tile && tile.ModelVar.Name == _tile.ModelVar.Name)
                {
                    _tile.ApplyModelVariable(tile.ModelVar);
                    _tile.ApplyColor(tile.CurrentColor);
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the new color to all tiles sharing the name, in the same way as values.
        /// </summary>
        private void SetValueTileColor(ValueTileBase _tile)
        {
            if (string.IsNullOrEmpty(_tile.ModelVar.Name))
                return;
            foreach (var tile in TileList)
            {
                if (tile != _tile && tile.ModelVar.Name == _tile.ModelVar.Name)
                {
                    tile.ApplyColor(_tile.CurrentColor);
                }
            }
        }

        /// <summary>
        /// Called on every drag step but acts only once: after the first step lastTileGroup is set,
        /// and a tile outside any group has nothing to leave. It unlinks both neighbours and
        /// detaches the tile from its group.
        /// </summary>
        void StartMoveTile(ValueTileBase _tile)
        {
            if (lastTileGroup != null || _tile.CurrentGroup == null) return;
            _tile.RemoveLinkedTile(LinkTileSide.Left);
            _tile.RemoveLinkedTile(LinkTileSide.Right);
            lastTileGroup = _tile.CurrentGroup;
            lastTileGroup.RemoveTile(_tile);
            _tile.SetGroup(null);
        }

        void DragTile(ValueTileBase _tile)
        {
            StartMoveTile(_tile);

            ValueTileBase closest = GetClosestTile(_tile);

            // There is no target when no other tile exists, when the nearest point is beyond
            // linkDist, or when the target refuses the matching opposite side; the preview is then
            // cleared.
            if (closest == null || linkClosestDist > linkDist || !closest.CanLinkWithSide(linkClosestSide.Invert()))
            {
                canLinkToSide = false;
                linkTarget.Refresh();
                linkTileGhosts[ghostIndex].Hide();
                return;
            }

            // With the same tile, side and part as the previous step, the ghost already shows this
            // target, so it is not rebuilt.
            if (linkTarget.tile == closest && linkTarget.linkSide == linkClosestSide && linkTarget.part == linkClosestPart) return;

            linkTarget.ApplySizes(closest, linkClosestSide, linkClosestPart);

            ShowLinkGhost(_tile);
        }

        void ShowLinkGhost(ValueTileBase _tile)
        {
            // Ghosts are cycled; with two ghosts the index goes 0, 1, 0, so each new preview uses
            // a different ghost from the last.
            linkTileGhosts[ghostIndex].Hide();
            ghostIndex = (ghostIndex + 1) % linkTileGhosts.Length;
            ValueTileBase closest = linkTarget.tile;

            // The default preview width is the dragged tile's own width; later branches narrow it
            // or set it to 0.
            linkTarget.sizeX = _tile.SizeDelta.x;

            LinkTileSide side = linkTarget.linkSide;
            //connect type Left or Right
            if (side == LinkTileSide.Left || side == LinkTileSide.Right)
            {
                // Side links start as allowed; for a bracket, LinkBrackeToLRSide may clear the
                // flag, and the ghost is then shown with that refusal.
                canLinkToSide = true;
                if (_tile is ValueBracket)
                    LinkBrackeToLRSide(_tile as ValueBracket, closest);
                linkTileGhosts[ghostIndex].Show(_tile, new Vector2(linkTarget.startPointX, closest.AnchorPos.y), new Vector2(linkTarget.sizeX, closest.SizeDelta.y), linkClosestSide, canLinkToSide);
                return;
            }

            // In a group with more than one line, top sides are allowed only on its first line and
            // bottom sides only on other lines.
            if (closest.CurrentGroup != null && closest.CurrentGroup.TileLines.Count > 1)
            {
                var group = closest.CurrentGroup;
                bool? isTopLine = group.IsFirstLine(closest);
                if (linkClosestSide == LinkTileSide.TopLeft || linkClosestSide == LinkTileSide.TopRight)
                    canLinkToSide = (bool)isTopLine;
                else
                    canLinkToSide = !(bool)isTopLine;

                if (canLinkToSide)
                {
                    // Horizontal extent of the line compared with closest, from its first tile's
                    // left edge to its last tile's right edge.
                    List<ValueTileBase> compareLine = group.GetCompareLine(closest).list;

                    float firstSideX = compareLine[0].LeftPoint.x;
                    float lastSideX = compareLine[compareLine.Count - 1].RightPoint.x;

                    // A value tile may link only if it would lie wholly left or wholly right of
                    // that extent; if it overlaps, the width becomes 0. For example, with an
                    // extent of 100 to 300 and a tile 80 wide, a TopLeft start at 320 gives 320 to
                    // 400 and is kept, while a start at 250 gives 250 to 330 and width 0.
                    if (_tile is ValueTile)
                    {
                        var startX = (linkClosestSide == LinkTileSide.TopLeft || linkClosestSide == LinkTileSide.BottomLeft) ? linkTarget.startPointX : linkTarget.startPointX - _tile.SizeDelta.x;
                        var tileEndX = (linkClosestSide == LinkTileSide.TopRight || linkClosestSide == LinkTileSide.BottomRight) ? linkTarget.startPointX : linkTarget.startPointX + _tile.SizeDelta.x;
                        var checkStartX = tileEndX <= firstSideX;
                        var checkEndX = startX >= lastSideX;
                        if (!(checkStartX || checkEndX))
                        {
                            linkTarget.sizeX = 0;
                        }
                    }
                    else
                    {
                        // A bracket starting inside the extent gets width 0. Otherwise it spans
                        // the whole closest tile when that tile lies outside the extent, or else
                        // the gap to the extent's edge; a TopLeft start at 40 with the extent
                        // starting at 100 gives 60.
                        if (linkTarget.startPointX > firstSideX && linkTarget.startPointX < lastSideX)
                        {
                            linkTarget.sizeX = 0;
                        }
                        else
                        {
                            if (linkTarget.tile.LeftPoint.x >= lastSideX || linkTarget.tile.RightPoint.x <= firstSideX)
                            {
                                linkTarget.sizeX = linkTarget.tile.SizeDelta.x;
                            }
                            else if (linkClosestSide == LinkTileSide.TopLeft || linkClosestSide == LinkTileSide.BottomLeft)
                            {
                                linkTarget.sizeX = firstSideX - linkTarget.startPointX;
                            }
                            else
                            {
                                linkTarget.sizeX = linkTarget.startPointX - lastSideX;
                            }
                            linkTarget.sizeX = Mathf.Abs(linkTarget.sizeX);
                        }
                    }

                    // Previews narrower than 25 are refused; returning here leaves every ghost
                    // hidden, because the current one was hidden above.
                    if (linkTarget.sizeX < 25f)
                    {
                        canLinkToSide = false;
                        return;
                    }
                }
            }
            else
            {
                // In a single-line group, or with no group, the link is allowed, and a bracket is
                // first aligned to the tiles or fraction parts.
                if (_tile is ValueBracket)
                    LinkBracketToTBSide(_tile as ValueBracket, closest);
                canLinkToSide = true;
            }
            linkTileGhosts[ghostIndex].Show(_tile, new Vector2(linkTarget.startPointX, closest.AnchorPos.y), new Vector2(linkTarget.sizeX, closest.SizeDelta.y), linkClosestSide, canLinkToSide);

            // Tells the bracket which side it compares against, once the ghost has used the final
            // values.
            if (_tile is ValueBracket)
                (_tile as ValueBracket).SetCompareSide(linkClosestSide);

        }

        /// <summary>
        /// Side link for a bracket: picks the right-hand compare side for the closest tile's line,
        /// then measures from closest to the nearest compare tile on the other side. Under 25 the
        /// link is refused.
        /// </summary>
        void LinkBrackeToLRSide(ValueBracket bracket, ValueTileBase closest)
        {
            if (closest.CurrentGroup == null) return;
            var group = closest.CurrentGroup;
            bool? isTopLine = group.IsFirstLine(closest);
            if (isTopLine.HasValue)
            {
                var normalSide = (bool)isTopLine ? LinkTileSide.TopRight : LinkTileSide.BottomRight;
                bracket.SetCompareSide(normalSide);
            }

            var _closest = group.GetClosestCompareTile(closest, linkTarget.linkSide.Invert());
            if (_closest != null)
            {
                // A Left link measures right edge to right edge; a Right link measures left edge
                // to left edge.
                linkTarget.sizeX = linkTarget.linkSide == LinkTileSide.Left ? closest.RightPoint.x - _closest.RightPoint.x : _closest.LeftPoint.x - closest.LeftPoint.x;
                linkTarget.sizeX = Mathf.Abs(linkTarget.sizeX);
                if (linkTarget.sizeX < 25f)
                {
                    canLinkToSide = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Only for groups of one line: fits the bracket both to tile edges and to fraction parts,
        /// and keeps the fraction fit when its edge lies nearer. A left-sided link compares
        /// right-edge distances, and a right-sided link compares left-edge distances. It also marks
        /// the target so values are applied on drop.
        /// </summary>
        void LinkBracketToTBSide(ValueBracket bracket, ValueTileBase closest)
        {
            var group = closest.CurrentGroup;
            if (group != null && group.TileLines.Count > 1)
                return;

            linkTarget.canApplyValue = true;
            float tileDistL, tileDistR;
            TileAlignUtility.AlignToTiles(bracket, closest, out linkTarget.LinkStartIndex, out linkTarget.LinkEndIndex, out linkTarget.sizeX, out tileDistL, out tileDistR);
            int fractionStartIndex, fractionEndIndex;
            float fractionSizeX, fractionDistL, fractionDistR;
            TileAlignUtility.AlignToFraction(bracket, closest, out fractionStartIndex, out fractionEndIndex, out fractionSizeX, out fractionDistL, out fractionDistR);

            LinkTileSide targetLinkSide = linkTarget.linkSide;
            if (((targetLinkSide == LinkTileSide.TopLeft || targetLinkSide == LinkTileSide.BottomLeft) && fractionDistR < tileDistR) ||
                ((targetLinkSide == LinkTileSide.TopRight || targetLinkSide == LinkTileSide.BottomRight) && fractionDistL < tileDistL))
            {
                linkTarget.part = 0;
                linkTarget.sizeX = fractionSizeX;
                linkTarget.LinkStartIndex = fractionStartIndex;
                linkTarget.LinkEndIndex = fractionEndIndex;
                linkTarget.alignMode = AlignTileMode.Fraction;
            }
        }

        /// <summary>
        /// Returns the other tile with the nearest link point and stores its distance, side and
        /// part in the linkClosest fields. With fewer than two tiles there is nothing to link, and
        /// the fields keep their old values.
        /// </summary>
        ValueTileBase GetClosestTile(ValueTileBase _tileToLink)
        {
            if (TileList.Count < 2) return null;
            ValueTileBase closest = null;
            LinkTileSide side = LinkTileSide.Left;
            float dst = float.MaxValue;
            int part = 0;

            foreach (var item in TileList)
            {
                if (item == _tileToLink) continue;
                List<distObject> list = new List<distObject>();
                list.Add(new distObject(Vector2.Distance(_tileToLink.LeftPoint, item.RightPoint), LinkTileSide.Left, 0));
                list.Add(new distObject(Vector2.Distance(_tileToLink.RightPoint, item.LeftPoint), LinkTileSide.Right, 0));

                // Each tile gets at least one part, because Clamp turns a Multiplicator below 1
                // into 1. With 3 parts, top and bottom corners are measured at Left, Left+F and
                // Left+2F and mirrored from the right edge, F being FractionSize.
                int multipleParts = Mathf.Clamp(item.ModelVar.Multiplicator, 1, item.ModelVar.Multiplicator);
                for (int i = 0; i < multipleParts; i++)
                {
                    float leftPoint = item.LeftPoint.x + item.FractionSize * i;
                    float rightPoint = item.RightPoint.x - item.FractionSize * i;
                    list.Add(new distObject(Vector2.Distance(new Vector2(_tileToLink.LeftPoint.x, _tileToLink.TopPoint.y), new Vector2(leftPoint, item.BottomPoint.y)), LinkTileSide.TopLeft, i));
                    list.Add(new distObject(Vector2.Distance(_tileToLink.TopPoint, item.BottomPoint), LinkTileSide.TopLeft, i));
                    list.Add(new distObject(Vector2.Distance(new Vector2(_tileToLink.RightPoint.x, _tileToLink.TopPoint.y), new Vector2(rightPoint, item.BottomPoint.y)), LinkTileSide.TopRight, i));
                    list.Add(new distObject(Vector2.Distance(new Vector2(_tileToLink.LeftPoint.x, _tileToLink.BottomPoint.y), new Vector2(leftPoint, item.TopPoint.y)), LinkTileSide.BottomLeft, i));
                    list.Add(new distObject(Vector2.Distance(_tileToLink.BottomPoint, item.TopPoint), LinkTileSide.BottomLeft, i));
                    list.Add(new distObject(Vector2.Distance(new Vector2(_tileToLink.RightPoint.x, _tileToLink.BottomPoint.y), new Vector2(rightPoint, item.TopPoint.y)), LinkTileSide.BottomRight, i));
                }

                for (int i = 0; i < list.Count; i++)
                {
                    distObject _dist = list.ElementAt(i);
                    // The strict comparison keeps the first candidate on ties, so TileList order
                    // and candidate order decide.
                    if (_dist.distance < dst)
                    {
                        closest = item;
                        dst = _dist.distance;
                        side = _dist.linkSide;
                        part = _dist.part;
                    }
                }
            }
            linkClosestDist = dst;
            linkClosestSide = side;
            linkClosestPart = part;
            return closest;
        }

        /// <summary>
        /// Drop handler: hides all ghosts, then joins the tile to the previewed target's group, or
        /// to a new group, only if the last preview allowed it. Either way, the group the tile left
        /// is passed to AutoDetroy and forgotten.
        /// </summary>
        void linkTile(ValueTileBase _tile)
        {
            foreach (var g in linkTileGhosts)
            {
                g.Hide();
            }
            if (!canLinkToSide)
            {
                if (lastTileGroup != null)
                {
                    lastTileGroup.AutoDetroy();
                    lastTileGroup = null;
                }
                return;
            }
            ValueTileBase closest = linkTarget.tile;
            if (closest.CurrentGroup != null)
            {
                closest.CurrentGroup.AddTile(_tile, linkTarget);
            }
            else
            {
                var group = SpawnTileGroup();
                group.Init(_tile, linkTarget, true);
            }
            if (lastTileGroup != null)
            {
                lastTileGroup.AutoDetroy();
                lastTileGroup = null;
            }

            soundMain.Play(soundMain.linkClip);

            // Values are applied after joining, because TileApplyValue reads the tile's new group.
            TileApplyValue(_tile);
        }

        /// <summary>
        /// Fills the tile's values from the line it is compared with, over the index range and
        /// align mode chosen in the preview; it is skipped unless the target was marked for it.
        /// </summary>
        private void TileApplyValue(ValueTileBase _tile)
        {
            if (!linkTarget.canApplyValue) return;
            var line = _tile.CurrentGroup.GetCompareLine(_tile);
            if (line != null)
            {
                _tile.TileRef.ApplyValue(line.list, linkTarget.LinkStartIndex, linkTarget.LinkEndIndex, linkTarget.alignMode);
            }
        }

        public void AddTile(ValueTileBase _tile)
        {
            if (!TileList.Contains(_tile))
                TileList.Add(_tile);
        }

        /// <summary>
        /// Drops the tile from TileList and unsubscribes the handlers added at spawn; removing a
        /// handler that was never added does nothing.
        /// </summary>
        public void RemoveTile(ValueTileBase tile)
        {
            if (TileList.Contains(tile))
            {
                TileList.Remove(tile);
            }
            tile.onMoveAction -= DragTile;
            tile.onClickedAction -= ShowTileEditor;
            tile.OnValueChange -= SetTileValues;
            tile.OnNameChange -= SetTileValueByName;
            tile.onChangeColorAction -= SetValueTileColor;
            tile.onMoveEndAction -= linkTile;
            tile.onDestroyAction -= RemoveTile;
        }

        /// <summary>
        /// Creates a bracket for a tile's fraction and places both in the tile's group, making a
        /// new group when the tile has none.
        /// </summary>
        private void InitTileFractionBracket(ValueTile tile)
        {
            var bracket = SpawnBracket();
            tile.SetupFractionBracket(bracket);
            var tileGroup = tile.CurrentGroup;
            if (tileGroup == null)
                tileGroup = SpawnTileGroup();
            tileGroup.AddTileStaticFracion(tile, bracket);
        }
    }
}
