/*
 * Static geometry helpers that find where a tile's left and right edges line up with the edges of
 * other tiles, or with the division points inside a multiplied tile. Each returns the width, and
 * in some cases the center x, that a tile would take to span the matched points. The Check methods
 * test against a distance limit and report whether both edges matched; AlignToTiles and
 * AlignToFraction pick the nearest points with no limit. AlignToGroupLine stretches a tile inside
 * a group line so its free edge reaches a matched edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public static class TileAlignUtility
    {
        /// <summary>
        /// A match needs both edges within alignMaxDist. Example: tiles at 0..100 and 100..200,
        /// current 3..197, limit 5: start 0, end 1, size 200, center 100.
        /// </summary>
        public static bool CheckAlignToTiles(ValueTileBase currentTile, List<ValueTileBase> compareList, float alignMaxDist
           , out int startIndex, out int endIndex, out float applySizeX, out float applyPosX)
        {
            startIndex = endIndex = -1;
            for (int i = 0; i < compareList.Count; i++)
            {
                ValueTileBase targetTile = compareList[i];
                // Brackets flagged IsStatic are left out of the edge search.
                if (targetTile is ValueBracket && (targetTile as ValueBracket).IsStatic) continue; // passed solved bracket pos
                float leftDist = Mathf.Abs(targetTile.LeftPoint.x - currentTile.LeftPoint.x);
                float rightDist = Mathf.Abs(targetTile.RightPoint.x - currentTile.RightPoint.x);
                // Later indices overwrite earlier ones, so when several tiles are in range the
                // last in list order wins, not the nearest.
                if (leftDist < alignMaxDist)
                    startIndex = i;
                if (rightDist < alignMaxDist)
                    endIndex = i;
            }

            if (startIndex >= 0 && endIndex >= 0)
            {
                float leftX = compareList[startIndex].LeftPoint.x;
                applySizeX = compareList[endIndex].RightPoint.x - leftX;
                applyPosX = leftX + applySizeX / 2;
                return true;
            }

            applySizeX = applyPosX = 0;
            return false;
        }

        /// <summary>
        /// Compares against targetTile alone when it has no group, otherwise against the tiles on
        /// its current line in that group.
        /// </summary>
        public static void AlignToTiles(ValueTileBase currentTile, ValueTileBase targetTile
            , out int startIndex, out int endIndex, out float applySizeX, out float alignDistL, out float alignDistR)
        {
            startIndex = endIndex = -1;
            alignDistL = alignDistR = float.MaxValue;

            List<ValueTileBase> compareList = new List<ValueTileBase>();
            if (targetTile.CurrentGroup == null)
                compareList.Add(targetTile);
            else
                compareList = targetTile.CurrentGroup.GetCurrentLine(targetTile).list;

            for (int i = 0; i < compareList.Count; i++)
            {
                ValueTileBase compareTile = compareList[i];
                if (compareTile is ValueBracket && (compareTile as ValueBracket).IsStatic) continue; // passed solved bracket pos
                float leftDist = Mathf.Abs(compareTile.LeftPoint.x - currentTile.LeftPoint.x);
                float rightDist = Mathf.Abs(compareTile.RightPoint.x - currentTile.RightPoint.x);
                // No distance limit: the nearest edge is kept, and with <= a tie goes to the later
                // index.
                if (leftDist <= alignDistL)
                {
                    startIndex = i;
                    alignDistL = leftDist;
                }
                if (rightDist <= alignDistR)
                {
                    endIndex = i;
                    alignDistR = rightDist;
                }
            }


            float startX = compareList[startIndex].LeftPoint.x;
            // Width runs from the chosen left edge to the chosen right edge; alignDistL and
            // alignDistR hold the gaps that won.
            applySizeX = compareList[endIndex].RightPoint.x - startX;
        }

        /// <summary>
        /// Only tiles with multiplicator above 1 have division points. These sit at LeftPoint.x + j
        /// * width / multiplicator for j from 0 to multiplicator. The first tile in list order that
        /// matches is returned.
        /// </summary>
        public static bool CheckAlignToFraction(ValueTileBase currentTile, List<ValueTileBase> compareList, float alignMaxDist
                , out int startIndex, out int endIndex, out float applySizeX, out float applyPosX, out ValueTileBase alignTile)
        {
            List<ValueTileBase> targetList = compareList.Where(t => t.ModelVar.Multiplicator > 1).ToList();
            startIndex = endIndex = -1;
            foreach (ValueTileBase tile in targetList)
            {
                // Reset for each tile so a partial match on one tile does not carry into the next.
                startIndex = endIndex = -1;
                float val = tile.SizeDelta.x / tile.ModelVar.Multiplicator;
                for (int j = 0; j <= tile.ModelVar.Multiplicator; j++)
                {
                    float snapPos = tile.LeftPoint.x + val * j;
                    float leftDist = Mathf.Abs(snapPos - currentTile.LeftPoint.x);
                    float rightDist = Mathf.Abs(snapPos - currentTile.RightPoint.x);
                    if (leftDist < alignMaxDist)
                        startIndex = j;
                    if (rightDist < alignMaxDist)
                        endIndex = j;
                }
                // endIndex > 0 requires the right edge to sit on a division other than the tile's
                // own left edge.
                if (startIndex >= 0 && endIndex > 0)
                {
                    // When both edges land near the same division, one division width is used.
                    // Example: width 300, multiplicator 3, so val 100; with start 1 and end 2,
                    // size is 100 and the center is left + 150.
                    applySizeX = val * (endIndex == startIndex ? 1 : endIndex - startIndex);
                    applyPosX = tile.LeftPoint.x + val * startIndex + applySizeX / 2;
                    alignTile = tile;
                    return true;
                }
            }
            applySizeX = applyPosX = 0;
            alignTile = null;
            return false;
        }

        /// <summary>
        /// Same division points as CheckAlignToFraction, but for a single given tile, with no
        /// limit, choosing the nearest point for each edge.
        /// </summary>
        public static void AlignToFraction(ValueTileBase currentTile, ValueTileBase targetTile
            , out int startIndex, out int endIndex, out float applySizeX, out float alignDistL, out float alignDistR)
        {
            startIndex = endIndex = -1;
            alignDistL = alignDistR = float.MaxValue;

            float val = targetTile.SizeDelta.x / targetTile.ModelVar.Multiplicator;
            for (int j = 0; j <= targetTile.ModelVar.Multiplicator; j++)
            {
                float snapPos = targetTile.LeftPoint.x + val * j;
                float leftDist = Mathf.Abs(snapPos - currentTile.LeftPoint.x);
                float rightDist = Mathf.Abs(snapPos - currentTile.RightPoint.x);
                if (leftDist <= alignDistL)
                {
                    startIndex = j;
                    alignDistL = leftDist;
                }
                if (rightDist <= alignDistR)
                {
                    endIndex = j;
                    alignDistR = rightDist;
                }
            }

            // A tile whose edges snap to the same division still gets one division width.
            applySizeX = val * (endIndex == startIndex ? 1 : endIndex - startIndex);
        }


        /// <summary>
        /// Needs the current tile on a group line of at least two tiles; otherwise it returns false
        /// with zeros.
        /// </summary>
        public static bool AlignToGroupLine(ValueTileBase currentTile, List<ValueTileBase> compareList, float alignMaxDist, out float applySizeX, out float applyPosX)
        {
            applySizeX = applyPosX = 0;

            if (currentTile.CurrentGroup == null)
                return false;

            TileLine line = currentTile.CurrentGroup.GetCurrentLine(currentTile);
            if (line == null)
                return false;
            List<ValueTileBase> lineTiles = line.list;

            if (lineTiles.Count < 2)
                return false;


            bool isLeft = false;
            ValueTileBase targetTile = null;
            // For each tile in order, the left edge is tested before the right, and the first hit
            // decides both targetTile and which side is aligned.
            for (int i = 0; i < compareList.Count; i++)
            {
                ValueTileBase compareTile = compareList[i];
                if (compareTile is ValueBracket && (compareTile as ValueBracket).IsStatic) continue; // passed solved bracket pos

                if (Mathf.Abs(compareTile.LeftPoint.x - currentTile.LeftPoint.x) < alignMaxDist)
                {
                    targetTile = compareTile;
                    isLeft = true;
                    break;
                }
                else if (Mathf.Abs(compareTile.RightPoint.x - currentTile.RightPoint.x) < alignMaxDist)
                {
                    targetTile = compareTile;
                    break;
                }
            }
            if (targetTile == null) return false;

            int currentIndex = lineTiles.IndexOf(currentTile);
            bool match = false;
            if (isLeft)
            {
                // Walks from the current tile toward the line's start and fails on any tile that
                // is not IsStickLeftRight. It stops at the first tile whose left edge is near a
                // compared tile's left edge; the current tile qualifies when it matched on the
                // left above.
                for (int i = currentIndex; i >= 0; i--)
                {
                    ValueTileBase currentLineTile = lineTiles[i];
                    if (!currentLineTile.IsStickLeftRight()) return false;
                    foreach (ValueTileBase compareTile in compareList)
                    {
                        if (Mathf.Abs(compareTile.LeftPoint.x - currentLineTile.LeftPoint.x) < alignMaxDist)
                            match = true;
                    }
                    if (match)
                        break;
                }
            }
            else
            {
                // Mirror of the left walk, moving toward the line's end and comparing right edges.
                for (int i = currentIndex; i < lineTiles.Count; i++)
                {
                    ValueTileBase currentLineTile = lineTiles[i];
                    if (!currentLineTile.IsStickLeftRight()) return false;
                    foreach (ValueTileBase compareTile in compareList)
                    {
                        if (Mathf.Abs(compareTile.RightPoint.x - currentLineTile.RightPoint.x) < alignMaxDist)
                            match = true;
                    }
                    if (match)
                        break;
                }
            }

            if (!match)
                return false;


            float distLeft = 0;
            foreach (ValueTileBase compareTile in compareList)
            {
                // distLeft is the gap the tile must grow by: from its right edge to the target's
                // right edge when aligned left, or from the target's left edge to its left edge
                // when aligned right.
                if (isLeft)
                    distLeft = targetTile.RightPoint.x - currentTile.RightPoint.x;
                else
                    distLeft = currentTile.LeftPoint.x - targetTile.LeftPoint.x;
            }

            // Example: current 0..100 with AnchorPos.x 50, target 0..160, aligned left: distLeft
            // 60, size 160, and the center moves to 80, the midpoint of 0..160.
            applySizeX = currentTile.SizeDelta.x + distLeft;
            applyPosX = currentTile.AnchorPos.x + (isLeft ? distLeft : -distLeft) / 2;

            return true;
        }
    }
}
