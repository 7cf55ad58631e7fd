/*
 * Computes where a quiz's cards and the decorative filler around them go, as rectangles in
 * fractions of the parent area with y counted downward from the top, and turns such rectangles
 * into Unity UI RectTransforms. SetLayout counts the cards of each size and hands the counts to
 * one of six builders. Each builder packs big cards first, then medium, then small, into columns
 * stepped sideways from a start edge, and records the leftover gaps as decoration rectangles. The
 * second pass then hands each card, in list order, the next rectangle of its size and can squeeze
 * the result to a 4:3 area. The results live in two lists that the getters return, so SetLayout
 * must run before they are read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    /// <summary>
    /// Holds only the two result lists from the last SetLayout call; each new call rebuilds both.
    /// </summary>
    public class LayoutMgr
    {
        /// <summary>
        /// Reads the card count, the layout index and the per-card size list from the level info.
        /// The size list must hold at least m_CellNumber entries, because the placement code
        /// indexes it from 0 up to that count.
        /// </summary>
        public void SetLayout(InfoLevel _il, bool _force43Res = false)
        {
            GetPlacementInternal(_il.m_CellNumber, _il.m_Layout, _il.m_LCardSize, _force43Res);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so a later SetLayout or Clear empties the
        /// list the caller holds. Entry i is the rectangle for card i of the size list passed to
        /// SetLayout.
        /// </summary>
        public List<Rect> GetPlacement()
        {
            return m_Placement;
        }

        /// <summary>
        /// Also the live internal list: filler rectangles for the gaps beside, above or below the
        /// cards, in no per-card order.
        /// </summary>
        public List<Rect> GetDecoPlacement()
        {
            return m_DecoPlacement;
        }

        /// <summary>
        /// Empties both lists in place, so a list returned earlier by either getter becomes empty
        /// as well.
        /// </summary>
        public void Clear()
        {
            m_DecoPlacement.Clear();
            m_Placement.Clear();
        }

        /// <summary>
        /// Works in two passes over the size list. The first pass counts cards per size so a
        /// builder can make that many slots. The second pass maps the slots back to the cards in
        /// their original order. A builder always places every big card before any medium or small
        /// one, whatever order the list has.
        /// </summary>
        private void GetPlacementInternal(int _number, int _layout, List<SizeType> _LSize, bool _force43Res)
        {
            Clear();
            // A fresh list replaces the one just cleared, so a list returned earlier stays empty
            // instead of receiving the new rectangles.
            m_Placement = new List<Rect>(_number);

            // First pass: counts only, no positions yet. An entry that matches none of the three
            // size cases adds to no count.
            int idxBig = 0;
            int idxMedium = 0;
            int idxSmall = 0;
            for(int i = 0; i < _number; i++)
            {
                switch(_LSize[i])
                {
                    case SizeType.Big:
                        idxBig++;
                        break;
                    case SizeType.Medium:
                        idxMedium++;
                        break;
                    case SizeType.Small:
                        idxSmall++;
                        break;
                }
            }

            // Outer margins as fractions of the parent: 5% on each side and 7.5% at top and
            // bottom. Every builder uses 0.05 as both the horizontal and the vertical gap between
            // cards.
            float xBorder = 0.05f;
            float yBorder = 0.075f;

            List<Rect> big;
            List<Rect> medium;
            List<Rect> small;
            List<Rect> deco;

            // Any layout value outside 1 to 5, negative ones included, falls through to the
            // top-middle builder.
            switch(_layout)
            {
                default:
                case 0:
                    // The middle layouts grow columns outward from the centre and recentre them
                    // afterwards, so they use the plain side margin.
                    GetPlacementInternal_TopMiddle(xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
                case 1:
                    GetPlacementInternal_BottomMiddle(xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
                case 2:
                    // The corner layouts pack from one side edge, so the side margin is doubled to
                    // 0.1 there. Cases 3 to 5 below do the same.
                    GetPlacementInternal_TopLeft(2.0f * xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
                case 3:
                    GetPlacementInternal_BottomLeft(2.0f * xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
                case 4:
                    GetPlacementInternal_TopRight(2.0f * xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
                case 5:
                    GetPlacementInternal_BottomRight(2.0f * xBorder, yBorder, 0.050f, 0.050f, idxBig, idxMedium, idxSmall, 
                                                   out big, out medium, out small, out deco);
                    break;
            }

            m_DecoPlacement = deco;
            // Second pass: each card takes the next unused slot of its size. For sizes [Small,
            // Big, Small], card 0 gets small[0], card 1 gets big[0] and card 2 gets small[1]. The
            // counts are reset so they act as read cursors into the builder lists.
            idxBig = idxMedium = idxSmall = 0;
            for(int i = 0; i < _number; i++)
            {
                switch(_LSize[i])
                {
                    case SizeType.Big:
                        m_Placement.Add(big[idxBig++]);
                        break;
                    case SizeType.Medium:
                        m_Placement.Add(medium[idxMedium++]);
                        break;
                    case SizeType.Small:
                        m_Placement.Add(small[idxSmall++]);
                        break;
                }
            }

            // Narrows the card rectangles to a centred 4:3 shape for the current Screen size. The
            // decoration rectangles are left unchanged.
            if(_force43Res)
            {
                // True when the screen is wider than 4:3. At 1920x1080, 4320 < 5760, so ratio =
                // 0.75.
                if(Screen.height * 4.0f < Screen.width * 3.0f)
                {
                    float ratio = (Screen.height * 4.0f) / (Screen.width * 3.0f);

                    for(int i = 0; i < _number; i++)
                    {
                        float w = m_Placement[i].width * ratio;
                        // Shrinks the width and moves x by half of what was removed, so the card
                        // keeps its centre. At ratio 0.75 a card 0.4 wide becomes 0.3 wide and
                        // moves right by 0.05.
                        m_Placement[i] = new Rect(m_Placement[i].x + 0.5f * (m_Placement[i].width - w), m_Placement[i].y, w, m_Placement[i].height);
                    }
                }
                else
                {
                    // The screen is 4:3 or taller, so heights shrink instead. 1024x768 gives ratio
                    // 1 and leaves the cards unchanged. A 1080x1920 portrait screen gives 3240 /
                    // 7680 = 0.421875, and each card is centred vertically.
                    float ratio = (Screen.width * 3.0f) / (Screen.height * 4.0f);

                    for(int i = 0; i < _number; i++)
                    {
                        float h = m_Placement[i].height * ratio;
                        m_Placement[i] = new Rect(m_Placement[i].x, m_Placement[i].y + 0.5f * (m_Placement[i].height - h), m_Placement[i].width, h);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a layout centred near the top. The cards alternate between a right-growing cursor
        /// and a left-growing one that meet at _xBorder. The whole set is then shifted so that its
        /// horizontal extent is centred on 0.5, and the margins left at each side become
        /// decoration.
        /// </summary>
        private void GetPlacementInternal_TopMiddle(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            // Big cards are 0.68 high and 0.68 * 0.618034 ≈ 0.42026 wide.
            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            // bigXPos2 is the left edge of the next column on the right side. bigXPos is the right
            // edge of the next column on the left side, one gap to the left of bigXPos2, so the
            // two sides are always separated by one gap. bigMinLowest and bigMaxHighest track the
            // outermost card edges, starting at _xBorder.
            float bigXPos = _xBorder - _sepH;
            float bigXPos2 = _xBorder;
            float bigYPos = _yBorder;
            float bigYPos2 = _yBorder;
            float bigMinLowest = _xBorder;
            float bigMaxHighest = _xBorder;
            // The flag is never reset between the big, medium and small loops, so alternation
            // continues across sizes. The first card of each run goes to the side that the
            // previous run's last card did not use.
            bool left = false;
            for(int i = 0; i < _IdxBig; i++)
            {
                if(left)
                {
                    _Big.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos, bigAvailableWidth, bigAvailableHeight));
                    // The strip below a big card becomes decoration without a size check: 1 -
                    // 0.075 - 0.075 - 0.68 - 0.05 = 0.12 high.
                    _Deco.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos + bigAvailableHeight + _sepV, bigAvailableWidth, 1.0f - _yBorder - _yBorder - bigAvailableHeight - _sepV));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - bigAvailableWidth);
                    bigXPos -= (bigAvailableWidth + _sepH);
                }
                else
                {
                    _Big.Add(new Rect(bigXPos2, bigYPos2, bigAvailableWidth, bigAvailableHeight));
                    _Deco.Add(new Rect(bigXPos2, bigYPos + bigAvailableHeight + _sepV, bigAvailableWidth, 1.0f - _yBorder - _yBorder - bigAvailableHeight - _sepV));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + bigAvailableWidth);
                    bigXPos2 += (bigAvailableWidth + _sepH);
                }
                left = !left;
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = bigYPos2 = _yBorder;
            // Medium cards start a fresh column at the top margin on each side, right beside the
            // last big column.
            float mediumYPos = bigYPos;
            float mediumYPos2 = bigYPos;
            // Set to the medium width once a medium card has been stacked in the current column,
            // and cleared at each column break. Small cards that share the column use it, so the
            // column advances by the wider medium width.
            float mediumWidth = 0.0f;
            float mediumWidth2 = 0.0f;
            for(int i = 0; i < _IdxMedium; i++)
            {
                if(left)
                {
                    _Medium.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos, mediumAvailableWidth, mediumAvailableHeight));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - mediumAvailableWidth);

                    // Stacks another card if a full card still fits below the next one. From y =
                    // 0.075: 0.4 <= 1 - 0.075 - 0.05 - 0.4 - 0.05 = 0.425, so y moves to 0.525. At
                    // 0.525 the right side is -0.025, so the column closes after two medium cards.
                    if(mediumAvailableHeight <= 1.0f - mediumYPos - _sepV - mediumAvailableHeight - _sepV)
                    {
                        mediumYPos += mediumAvailableHeight + _sepV;
                        mediumWidth = mediumAvailableWidth;
                    }
                    else
                    {
                        // Turns the space left under a closed column into decoration only if it
                        // exceeds the 0.09 threshold. For the second medium at 0.525 it is 1 -
                        // 0.075 - 0.525 - 0.4 - 0.05 = -0.05, so nothing is added.
                        if(1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos + mediumAvailableHeight + _sepV, mediumAvailableWidth, 1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV));
                        }

                        mediumYPos = _yBorder;
                        bigXPos -= (mediumAvailableWidth + _sepH);
                        mediumWidth = 0.0f;
                    }
                }
                else
                {
                    _Medium.Add(new Rect(bigXPos2, mediumYPos2, mediumAvailableWidth, mediumAvailableHeight));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + mediumAvailableWidth);

                    if(mediumAvailableHeight <= 1.0f - mediumYPos2 - _sepV - mediumAvailableHeight - _sepV)
                    {
                        mediumYPos2 += mediumAvailableHeight + _sepV;
                        mediumWidth2 = mediumAvailableWidth;
                    }
                    else
                    {
                        if(1.0f - _yBorder - mediumYPos2 - mediumAvailableHeight - _sepV > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos2, mediumYPos2 + mediumAvailableHeight + _sepV, mediumAvailableWidth, 1.0f - _yBorder - mediumYPos2 - mediumAvailableHeight - _sepV));
                        }

                        mediumYPos2 = _yBorder;
                        bigXPos2 += (mediumAvailableWidth + _sepH);
                        mediumWidth2 = 0.0f;
                    }
                }
                left = !left;
            }

            float smallAvailableHeight = 0.25f;

            // Moves to a new column when less than one small card's height remains below the
            // medium cursor. Otherwise small cards continue under a half-filled medium column.
            if(smallAvailableHeight > 1.0f - mediumYPos2)
            {
                mediumYPos2 = _yBorder;
                bigXPos2 += (mediumAvailableWidth + _sepH);
            }
            if(smallAvailableHeight > 1.0f - mediumYPos)
            {
                mediumYPos = _yBorder;
                bigXPos += (mediumAvailableWidth + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            float smallYPos2 = mediumYPos2;
            for(int i = 0; i < _IdxSmall; i++)
            {
                if(left)
                {
                    _Small.Add(new Rect(bigXPos - smallAvailableWidth, smallYPos, smallAvailableWidth, smallAvailableHeight));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - smallAvailableWidth);

                    // Same stacking test with 0.25-high cards. From 0.075 the cursor goes to 0.375
                    // and then 0.675, where 0.25 <= -0.025 fails, so a fresh column holds three
                    // small cards.
                    if(smallAvailableHeight <= 1.0f - smallYPos - _sepV - smallAvailableHeight - _sepV)
                    {
                        smallYPos += smallAvailableHeight + _sepV;
                    }
                    else
                    {
                        if(1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV > m_ThresholdMinSize)
                        {
                            // Under a medium card at 0.075, a small card at 0.525 fails the stack
                            // test. The gap 1 - 0.075 - 0.525 - 0.25 - 0.05 = 0.1 exceeds 0.09, so
                            // a strip 0.1 high and as wide as the medium card is added at y =
                            // 0.825.
                            _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos + smallAvailableHeight + _sepV, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV));
                        }

                        smallYPos = _yBorder;
                        bigXPos -= (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                        mediumWidth = 0.0f;
                    }
                }
                else
                {
                    _Small.Add(new Rect(bigXPos2, smallYPos2, smallAvailableWidth, smallAvailableHeight));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + smallAvailableWidth);

                    if(smallAvailableHeight <= 1.0f - smallYPos2 - _sepV - smallAvailableHeight - _sepV)
                    {
                        smallYPos2 += smallAvailableHeight + _sepV;
                    }
                    else
                    {
                        if(1.0f - _yBorder - smallYPos2 - smallAvailableHeight - _sepV > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos2, smallYPos2 + smallAvailableHeight + _sepV, Mathf.Max(smallAvailableWidth, mediumWidth2), 1.0f - _yBorder - smallYPos2 - smallAvailableHeight - _sepV));
                        }

                        smallYPos2 = _yBorder;
                        bigXPos2 += (Mathf.Max(smallAvailableWidth, mediumWidth2) + _sepV);
                        mediumWidth2 = 0.0f;
                    }
                }
                left = !left;
            }

            // Covers a column left only partly filled when the cards run out. The check against
            // _yBorder is exact because the cursor is reset by assignment. After one small card
            // the cursor is at 0.375, so a strip 0.55 high fills the rest of the column.
            if(smallYPos != _yBorder && 1.0f - _yBorder - smallYPos > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos));
            }
            if(smallYPos2 != _yBorder && 1.0f - _yBorder - smallYPos2 > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos2, smallYPos2, Mathf.Max(smallAvailableWidth, mediumWidth2), 1.0f - _yBorder - smallYPos2));
            }

            // Centres the occupied span. Two big cards span -0.42026 to 0.47026, so translate =
            // 0.5 - 0.025 = 0.475. That puts them at about 0.0547 and 0.525, with the 0.05 gap
            // centred on 0.5.
            float translate = 0.5f - (bigMaxHighest + bigMinLowest) * 0.5f;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big[i] = new Rect(_Big[i].x + translate, _Big[i].y, _Big[i].width, _Big[i].height);
            }
            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium[i] = new Rect(_Medium[i].x + translate, _Medium[i].y, _Medium[i].width, _Medium[i].height);
            }
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small[i] = new Rect(_Small[i].x + translate, _Small[i].y, _Small[i].width, _Small[i].height);
            }
            // Decoration collected so far is shifted with the cards. The two side margins are
            // appended only after this loop, because they are computed from the already-shifted
            // extents and would otherwise move twice.
            for(int i = 0; i < _Deco.Count; i++)
            {
                _Deco[i] = new Rect(_Deco[i].x + translate, _Deco[i].y, _Deco[i].width, _Deco[i].height);
            }

            bigMinLowest += translate;
            bigMaxHighest += translate;
            // Fills each side margin across the full usable height if it is at least 0.09 wide.
            // With the two big cards above, neither side qualifies: the left side is 0.0547 - 0.1
            // and the right side is 1 - 0.05 - 0.9453 - 0.05.
            if(bigMinLowest - _xBorder - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(_xBorder, _yBorder, bigMinLowest - _xBorder - _sepH, 1.0f - _yBorder - _yBorder));
            }
            if(1.0f - _xBorder - bigMaxHighest - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigMaxHighest + _sepH, _yBorder, 1.0f - _xBorder - bigMaxHighest - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Mirror of the top-middle builder with the cards resting on the bottom margin. Each y
        /// cursor holds the bottom edge of the next card, and cards are placed at cursor minus
        /// height.
        /// </summary>
        private void GetPlacementInternal_BottomMiddle(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            float bigXPos = _xBorder - _sepH;
            float bigXPos2 = _xBorder;
            // The bottom edge starts at 1 - 0.075 = 0.925.
            float bigYPos = 1.0f - _yBorder;
            float bigYPos2 = bigYPos;
            float bigMinLowest = _xBorder;
            float bigMaxHighest = _xBorder;
            // Value each column's cursor returns to at a column break.
            float resBigYPos = bigYPos;
            bool left = false;
            
            for(int i = 0; i < _IdxBig; i++)
            {
                if(left)
                {
                    _Big.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos - bigAvailableHeight, bigAvailableWidth, bigAvailableHeight));
                    // The strip above a big card, from the top margin down to one gap above the
                    // card, is 0.925 - 0.68 - 0.05 - 0.075 = 0.12 high.
                    _Deco.Add(new Rect(bigXPos - bigAvailableWidth, _yBorder, bigAvailableWidth, bigYPos - bigAvailableHeight - _sepV - _yBorder));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - bigAvailableWidth);
                    bigXPos -= (bigAvailableWidth + _sepH);
                }
                else
                {
                    _Big.Add(new Rect(bigXPos2, bigYPos2 - bigAvailableHeight, bigAvailableWidth, bigAvailableHeight));
                    _Deco.Add(new Rect(bigXPos2, _yBorder, bigAvailableWidth, bigYPos2 - bigAvailableHeight - _sepV - _yBorder));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + bigAvailableWidth);
                    bigXPos2 += (bigAvailableWidth + _sepH);
                }
                left = !left;
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = bigYPos2 = resBigYPos;
            float mediumYPos = bigYPos;
            float mediumYPos2 = bigYPos;
            float mediumWidth = 0.0f;
            float mediumWidth2 = 0.0f;
            for(int i = 0; i < _IdxMedium; i++)
            {
                if(left)
                {
                    _Medium.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos - mediumAvailableHeight, mediumAvailableWidth, mediumAvailableHeight));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - mediumAvailableWidth);

                    // Checks whether two cards and a gap fit above the margin, with 0.05 of slack.
                    // From 0.925: 0.85 <= 0.925 - 0.075 + 0.05 = 0.9, so the cursor moves up to
                    // 0.475. Then 0.85 <= 0.45 fails, so the column closes with its cards' tops at
                    // 0.525 and 0.075.
                    if(mediumAvailableHeight + _sepV + mediumAvailableHeight <= mediumYPos - _yBorder + 0.05)
                    {
                        mediumYPos -= (mediumAvailableHeight + _sepV);
                        mediumWidth = mediumAvailableWidth;
                    }
                    else
                    {
                        if(mediumYPos - mediumAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos - Mathf.Max(mediumAvailableWidth, mediumWidth), _yBorder, Mathf.Max(mediumAvailableWidth, mediumWidth), mediumYPos - mediumAvailableHeight - _sepV - _yBorder));
                        }

                        mediumYPos = resBigYPos;
                        bigXPos -= (mediumAvailableWidth + _sepH);
                        mediumWidth = 0.0f;
                    }
                }
                else
                {
                    _Medium.Add(new Rect(bigXPos2, mediumYPos2 - mediumAvailableHeight, mediumAvailableWidth, mediumAvailableHeight));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + mediumAvailableWidth);

                    if(mediumAvailableHeight + _sepV + mediumAvailableHeight <= mediumYPos2 - _yBorder + 0.05)
                    {
                        mediumYPos2 -= (mediumAvailableHeight + _sepV);
                        mediumWidth2 = mediumAvailableWidth;
                    }
                    else
                    {
                        if(mediumYPos2 - mediumAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos2, _yBorder, Mathf.Max(mediumAvailableWidth, mediumWidth2), mediumYPos2 - mediumAvailableHeight - _sepV - _yBorder));
                        }

                        mediumYPos2 = resBigYPos;
                        bigXPos2 += (mediumAvailableWidth + _sepH);
                        mediumWidth2 = 0.0f;
                    }
                }
                left = !left;
            }

            float smallAvailableHeight = 0.25f;

            // Here the cursor is compared directly with the small card height, and a new column
            // starts when the bottom edge is above y = 0.25.
            if(smallAvailableHeight > mediumYPos2)
            {
                mediumYPos2 = resBigYPos;
                bigXPos2 += (Mathf.Max(mediumAvailableWidth, mediumWidth2) + _sepH);
            }
            if(smallAvailableHeight > mediumYPos)
            {
                mediumYPos = resBigYPos;
                bigXPos += (Mathf.Max(mediumAvailableWidth, mediumWidth) + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            float smallYPos2 = mediumYPos2;
            for(int i = 0; i < _IdxSmall; i++)
            {
                if(left)
                {
                    _Small.Add(new Rect(bigXPos - smallAvailableWidth, smallYPos - smallAvailableHeight, smallAvailableWidth, smallAvailableHeight));
                    bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - smallAvailableWidth);

                    // Small cards stack from 0.925 to 0.625 and then 0.325, where 0.55 <= 0.3
                    // fails, so a column again holds three small cards. The top one starts at
                    // 0.075.
                    if(smallAvailableHeight + _sepV + smallAvailableHeight <= smallYPos - _yBorder + 0.05)
                    {
                        smallYPos -= (smallAvailableHeight + _sepV);
                    }
                    else
                    {
                        if(smallYPos - smallAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos - smallAvailableHeight - _sepV - _yBorder));
                        }

                        smallYPos = resBigYPos;
                        bigXPos -= (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                        mediumWidth = 0.0f;
                    }
                }
                else
                {
                    _Small.Add(new Rect(bigXPos2, smallYPos2 - smallAvailableHeight, smallAvailableWidth, smallAvailableHeight));
                    bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos2 + smallAvailableWidth);

                    if(smallAvailableHeight + _sepV + smallAvailableHeight <= smallYPos2 - _yBorder + 0.05)
                    {
                        smallYPos2 -= (smallAvailableHeight + _sepV);
                    }
                    else
                    {
                        if(smallYPos2 - smallAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                        {
                            _Deco.Add(new Rect(bigXPos2, _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth2), smallYPos2 - smallAvailableHeight - _sepV - _yBorder));
                        }

                        smallYPos2 = resBigYPos;
                        bigXPos2 += (Mathf.Max(smallAvailableWidth, mediumWidth2) + _sepV);
                        mediumWidth2 = 0.0f;
                    }
                }
                left = !left;
            }

            // A partly filled column leaves space between the top margin and the last card, which
            // becomes decoration if it is tall enough.
            if(smallYPos != resBigYPos && smallYPos - _yBorder > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos - _yBorder - _sepH));
            }
            if(smallYPos2 != resBigYPos && smallYPos2 - _yBorder > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos2, _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth2), smallYPos2 - _yBorder - _sepV));
            }

            // The same recentring as the top-middle builder, applied to the bottom-aligned cards.
            float translate = 0.5f - (bigMaxHighest + bigMinLowest) * 0.5f;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big[i] = new Rect(_Big[i].x + translate, _Big[i].y, _Big[i].width, _Big[i].height);
            }
            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium[i] = new Rect(_Medium[i].x + translate, _Medium[i].y, _Medium[i].width, _Medium[i].height);
            }
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small[i] = new Rect(_Small[i].x + translate, _Small[i].y, _Small[i].width, _Small[i].height);
            }
            for(int i = 0; i < _Deco.Count; i++)
            {
                _Deco[i] = new Rect(_Deco[i].x + translate, _Deco[i].y, _Deco[i].width, _Deco[i].height);
            }

            bigMinLowest += translate;
            bigMaxHighest += translate;
            if(bigMinLowest - _xBorder - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(_xBorder, _yBorder, bigMinLowest - _xBorder - _sepH, 1.0f - _yBorder - _yBorder));
            }
            if(1.0f - _xBorder - bigMaxHighest - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigMaxHighest + _sepH, _yBorder, 1.0f - _xBorder - bigMaxHighest - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Packs columns rightward from the doubled left margin, with cards aligned to the top.
        /// Nothing is recentred, and only the space right of the last column can become side
        /// decoration.
        /// </summary>
        private void GetPlacementInternal_TopLeft(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            // One cursor only; bigMaxHighest tracks the right-most card edge.
            float bigXPos = _xBorder;
            float bigYPos = _yBorder;
            float bigMaxHighest = bigXPos;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big.Add(new Rect(bigXPos, bigYPos, bigAvailableWidth, bigAvailableHeight));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + bigAvailableWidth);
                // The strip below each big card is added without a size check, 0.12 high as in the
                // middle layout.
                _Deco.Add(new Rect(bigXPos, bigYPos + bigAvailableHeight + _sepV, bigAvailableWidth, 1.0f - _yBorder - _yBorder - bigAvailableHeight - _sepV));
                bigXPos += (bigAvailableWidth + _sepH);
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = _yBorder;
            float mediumYPos = bigYPos;
            float mediumWidth = 0.0f;

            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium.Add(new Rect(bigXPos, mediumYPos, mediumAvailableWidth, mediumAvailableHeight));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + mediumAvailableWidth);

                // Two medium cards per column, at y = 0.075 and 0.525, as traced for the
                // top-middle builder.
                if(mediumAvailableHeight <= 1.0f - mediumYPos - _sepV - mediumAvailableHeight - _sepV)
                {
                    mediumYPos += mediumAvailableHeight + _sepV;
                    mediumWidth = mediumAvailableWidth;
                }
                else
                {
                    if(1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos, mediumYPos + mediumAvailableHeight + _sepV, mediumAvailableWidth, 1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV));
                    }

                    mediumYPos = _yBorder;
                    bigXPos += (mediumAvailableWidth + _sepH);
                    mediumWidth = 0.0f;
                }
            }

            float smallAvailableHeight = 0.25f;

            // Starts a new column if less than one small card's height remains under the last
            // medium card.
            if(smallAvailableHeight > 1.0f - mediumYPos)
            {
                mediumYPos = _yBorder;
                bigXPos += (mediumAvailableWidth + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small.Add(new Rect(bigXPos, smallYPos, smallAvailableWidth, smallAvailableHeight));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + smallAvailableWidth);

                if(smallAvailableHeight <= 1.0f - smallYPos - _sepV - smallAvailableHeight - _sepV)
                {
                    smallYPos += smallAvailableHeight + _sepV;
                }
                else
                {
                    if(1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV > m_ThresholdMinSize)
                    {
                        // The strip under a closed small column is as wide as its widest card,
                        // since the column may also hold a medium card.
                        _Deco.Add(new Rect(bigXPos, smallYPos + smallAvailableHeight + _sepV, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV));
                    }

                    smallYPos = _yBorder;
                    bigXPos += (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                    mediumWidth = 0.0f;
                }
            }

            // Filler under a column that the last small card left partly filled.
            if(smallYPos != _yBorder && 1.0f - _yBorder - smallYPos > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos, smallYPos, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos));
            }

            // One big card ends at 0.1 + 0.42026 = 0.52026, leaving 1 - 0.1 - 0.52026 - 0.05 =
            // 0.32974. That exceeds 0.09, so a full-height strip starts at x = 0.57026.
            if(1.0f - _xBorder - bigMaxHighest - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigMaxHighest + _sepH, _yBorder, 1.0f - _xBorder - bigMaxHighest - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Like the top-left builder, but the cards rest on the bottom margin and the y cursors
        /// hold bottom edges that count down from 0.925.
        /// </summary>
        private void GetPlacementInternal_BottomLeft(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            float bigXPos = _xBorder;
            float bigYPos = 1.0f - _yBorder;
            float bigMaxHighest = bigXPos;
            float resBigYPos = bigYPos;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big.Add(new Rect(bigXPos, bigYPos - bigAvailableHeight, bigAvailableWidth, bigAvailableHeight));
                _Deco.Add(new Rect(bigXPos, _yBorder, bigAvailableWidth, bigYPos - bigAvailableHeight - _sepV - _yBorder));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + bigAvailableWidth);
                bigXPos += (bigAvailableWidth + _sepH);
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = resBigYPos;
            float mediumYPos = bigYPos;
            float mediumWidth = 0.0f;

            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium.Add(new Rect(bigXPos, mediumYPos - mediumAvailableHeight, mediumAvailableWidth, mediumAvailableHeight));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + mediumAvailableWidth);

                // The same two-card test with 0.05 slack as the bottom-middle builder: two medium
                // cards per column, with tops at 0.525 and 0.075.
                if(mediumAvailableHeight + _sepV + mediumAvailableHeight <= mediumYPos - _yBorder + 0.05)
                {
                    mediumYPos -= (mediumAvailableHeight + _sepV);
                    mediumWidth = mediumAvailableWidth;
                }
                else
                {
                    if(mediumYPos - mediumAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos, _yBorder, Mathf.Max(mediumAvailableWidth, mediumWidth), mediumYPos - mediumAvailableHeight - _sepV - _yBorder));
                    }

                    mediumYPos = resBigYPos;
                    bigXPos += (mediumAvailableWidth + _sepH);
                    mediumWidth = 0.0f;
                }
            }

            float smallAvailableHeight = 0.25f;

            // Compares the raw bottom-edge cursor with the small card height, as in the
            // bottom-middle builder.
            if(smallAvailableHeight > mediumYPos)
            {
                mediumYPos = resBigYPos;
                bigXPos += (mediumAvailableWidth + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small.Add(new Rect(bigXPos, smallYPos - smallAvailableHeight, smallAvailableWidth, smallAvailableHeight));
                bigMaxHighest = Mathf.Max(bigMaxHighest, bigXPos + smallAvailableWidth);

                if(smallAvailableHeight + _sepV + smallAvailableHeight <= smallYPos - _yBorder + 0.05)
                {
                    smallYPos -= (smallAvailableHeight + _sepV);
                }
                else
                {
                    // At a column break this loop resets the cursor and advances x without adding
                    // decoration for the space above the column. Only the trailing check below
                    // adds filler, for a column left partly filled.
                    smallYPos = resBigYPos;

                    bigXPos += (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                    mediumWidth = 0.0f;
                }
            }

            // Adds filler between the top margin and the top of the last small card when a column
            // is left partly filled.
            if(smallYPos != resBigYPos && smallYPos - _yBorder > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos, _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos - _yBorder));
            }

            // The margin right of the last column becomes one full-height strip if it is at least
            // 0.09 wide.
            if(1.0f - _xBorder - bigMaxHighest - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigMaxHighest + _sepH, _yBorder, 1.0f - _xBorder - bigMaxHighest - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Mirror of the top-left builder that packs columns leftward from 1 - 0.1 = 0.9. The
        /// cursor is the right edge of the next column, and only the leftover space at the left
        /// side can become side decoration.
        /// </summary>
        private void GetPlacementInternal_TopRight(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            // Cards are placed at cursor minus width. bigMinLowest tracks the left-most card edge.
            float bigXPos = 1.0f - _xBorder;
            float bigYPos = _yBorder;
            float bigMinLowest = bigXPos;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos, bigAvailableWidth, bigAvailableHeight));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - bigAvailableWidth);
                _Deco.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos + bigAvailableHeight + _sepV, bigAvailableWidth, 1.0f - _yBorder - _yBorder - bigAvailableHeight - _sepV));
                bigXPos -= (bigAvailableWidth + _sepH);
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = _yBorder;
            float mediumYPos = bigYPos;
            float mediumWidth = 0.0f;

            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos, mediumAvailableWidth, mediumAvailableHeight));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - mediumAvailableWidth);

                if(mediumAvailableHeight <= 1.0f - mediumYPos - _sepV - mediumAvailableHeight - _sepV)
                {
                    mediumYPos += mediumAvailableHeight + _sepV;
                    mediumWidth = mediumAvailableWidth;
                }
                else
                {
                    if(1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos + mediumAvailableHeight + _sepV, mediumAvailableWidth, 1.0f - _yBorder - mediumYPos - mediumAvailableHeight - _sepV));
                    }

                    mediumYPos = _yBorder;
                    bigXPos -= (mediumAvailableWidth + _sepH);
                    mediumWidth = 0.0f;
                }
            }

            float smallAvailableHeight = 0.25f;

            // Same guard as the other top layouts, but the column step moves left.
            if(smallAvailableHeight > 1.0f - mediumYPos)
            {
                mediumYPos = _yBorder;
                bigXPos -= (mediumAvailableWidth + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small.Add(new Rect(bigXPos - smallAvailableWidth, smallYPos, smallAvailableWidth, smallAvailableHeight));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - smallAvailableWidth);

                if(smallAvailableHeight <= 1.0f - smallYPos - _sepV - smallAvailableHeight - _sepV)
                {
                    smallYPos += smallAvailableHeight + _sepV;
                }
                else
                {
                    if(1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos + smallAvailableHeight + _sepV, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos - smallAvailableHeight - _sepV));
                    }

                    smallYPos = _yBorder;
                    bigXPos -= (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                    mediumWidth = 0.0f;
                }
            }

            if(smallYPos != _yBorder && 1.0f - _yBorder - smallYPos > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos, Mathf.Max(smallAvailableWidth, mediumWidth), 1.0f - _yBorder - smallYPos));
            }

            // One big card spans 0.47974 to 0.9, so the left strip is 0.47974 - 0.1 - 0.05 =
            // 0.32974 wide.
            if(bigMinLowest - _xBorder - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(_xBorder, _yBorder, bigMinLowest - _xBorder - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Right-to-left packing with the cards resting on the bottom margin; it combines the
        /// top-right stepping with the bottom-aligned stacking tests.
        /// </summary>
        private void GetPlacementInternal_BottomRight(float _xBorder, float _yBorder, float _sepH, float _sepV, int _IdxBig, int _IdxMedium, int _IdxSmall, out List<Rect> _Big, out List<Rect> _Medium, out List<Rect> _Small, out List<Rect> _Deco)
        {
            _Big = new List<Rect>();
            _Medium = new List<Rect>();
            _Small = new List<Rect>();
            _Deco = new List<Rect>();

            float bigAvailableHeight = 0.68f;
            float bigAvailableWidth = bigAvailableHeight * GoldNbInv;

            // Both cursors start at the inner corner: the right edge at 0.9 and the bottom edge at
            // 0.925.
            float bigXPos = 1.0f - _xBorder;
            float bigYPos = 1.0f - _yBorder;
            float bigMinLowest = bigXPos;
            float resBigYPos = bigYPos;

            for(int i = 0; i < _IdxBig; i++)
            {
                _Big.Add(new Rect(bigXPos - bigAvailableWidth, bigYPos - bigAvailableHeight, bigAvailableWidth, bigAvailableHeight));
                _Deco.Add(new Rect(bigXPos - bigAvailableWidth, _yBorder, bigAvailableWidth, bigYPos - bigAvailableHeight - _sepV - _yBorder));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - bigAvailableWidth);
                bigXPos -= (bigAvailableWidth + _sepH);
            }

            float mediumAvailableHeight = 0.4f;
            float mediumAvailableWidth = mediumAvailableHeight * GoldNbInv;

            bigYPos = resBigYPos;
            float mediumYPos = bigYPos;
            float mediumWidth = 0.0f;
            for(int i = 0; i < _IdxMedium; i++)
            {
                _Medium.Add(new Rect(bigXPos - mediumAvailableWidth, mediumYPos - mediumAvailableHeight, mediumAvailableWidth, mediumAvailableHeight));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - mediumAvailableWidth);

                if(mediumAvailableHeight + _sepV + mediumAvailableHeight <= mediumYPos - _yBorder + 0.05)
                {
                    mediumYPos -= (mediumAvailableHeight + _sepV);
                    mediumWidth = mediumAvailableWidth;
                }
                else
                {
                    if(mediumYPos - mediumAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos - Mathf.Max(mediumAvailableWidth, mediumWidth), _yBorder, Mathf.Max(mediumAvailableWidth, mediumWidth), mediumYPos - mediumAvailableHeight - _sepV - _yBorder));
                    }

                    mediumYPos = resBigYPos;
                    bigXPos -= (mediumAvailableWidth + _sepH);
                    mediumWidth = 0.0f;
                }
            }

            float smallAvailableHeight = 0.25f;

            // Starts a new column, to the left, when the bottom-edge cursor is above y = 0.25.
            if(smallAvailableHeight > mediumYPos)
            {
                mediumYPos = resBigYPos;
                bigXPos -= (mediumAvailableWidth + _sepH);
            }

            float smallAvailableWidth = smallAvailableHeight * GoldNbInv;

            float smallYPos = mediumYPos;
            for(int i = 0; i < _IdxSmall; i++)
            {
                _Small.Add(new Rect(bigXPos - smallAvailableWidth, smallYPos - smallAvailableHeight, smallAvailableWidth, smallAvailableHeight));
                bigMinLowest = Mathf.Min(bigMinLowest, bigXPos - smallAvailableWidth);

                if(smallAvailableHeight + _sepV + smallAvailableHeight <= smallYPos - _yBorder + 0.05)
                {
                    smallYPos -= (smallAvailableHeight + _sepV);
                }
                else
                {
                    if(smallYPos - smallAvailableHeight - _sepV - _yBorder > m_ThresholdMinSize)
                    {
                        _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos - smallAvailableHeight - _sepV - _yBorder));
                    }

                    smallYPos = resBigYPos;
                    bigXPos -= (Mathf.Max(smallAvailableWidth, mediumWidth) + _sepV);
                    mediumWidth = 0.0f;
                }
            }

            if(smallYPos != resBigYPos && smallYPos - _yBorder > m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(bigXPos - Mathf.Max(smallAvailableWidth, mediumWidth), _yBorder, Mathf.Max(smallAvailableWidth, mediumWidth), smallYPos - _yBorder));
            }

            // Filler for the left-hand leftover space, using the left-most card edge.
            if(bigMinLowest - _xBorder - _sepH >= m_ThresholdMinSize)
            {
                _Deco.Add(new Rect(_xBorder, _yBorder, bigMinLowest - _xBorder - _sepH, 1.0f - _yBorder - _yBorder));
            }
        }

        /// <summary>
        /// Creates a RectTransform under _parent sized and placed from a rectangle in fractions of
        /// the parent, with (0,0) at the parent's top-left and y growing downward. The offsets
        /// place the child's centre relative to the parent's centre, which lines up when both
        /// pivots sit in the middle. A new RectTransform's pivot is centred by default.
        /// </summary>
        public static RectTransform AddRectTransform(ref GameObject _go, Rect _rect, RectTransform _parent, float _addZOffset = 0.0f)
        {
            var rt = _go.AddComponent<RectTransform>();

            // SetParent keeps the world transform by default. The size, position and scale set
            // below replace what that would leave.
            rt.SetParent(_parent);

            var rect = _parent.rect;

            // Stretch anchors on both axes make the size set below act relative to the parent's
            // size.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;

            // Pixel size of the child. For an 800x600 parent and rect (0.1, 0.2, 0.5, 0.25), delta
            // = (400, 150).
            var delta = new Vector2(rect.width * _rect.width, rect.height * _rect.height);
            // For the same example, x = (400 - 800) / 2 + 80 = -120 and y = (600 - 150) / 2 - 120
            // = 105. That puts the centre 280 from the left and 195 from the top, which are 80 +
            // 200 and 120 + 75. z is the caller's extra depth offset.
            var offset = new Vector3((delta.x - rect.width) * 0.50f + _rect.x * rect.width, (rect.height - delta.y) * 0.50f - _rect.y * rect.height, _addZOffset);

            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, delta.x);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, delta.y);
            rt.localPosition = offset;
            // Resets any scale left over from parenting so the size set above is the size on
            // screen.
            rt.localScale = Vector3.one;

            return rt;
        }

        /// <summary>
        /// Golden ratio; the layout code here uses only its inverse.
        /// </summary>
        public const float GoldNb = 1.618034f;
        /// <summary>
        /// Card width is always card height times this value: 0.42026, 0.24721 and 0.15451 for the
        /// big, medium and small heights.
        /// </summary>
        public const float GoldNbInv = 0.618034f;
        /// <summary>
        /// Smallest filler extent, as a fraction of the parent, that is turned into a decoration
        /// rectangle. The side strips accept exactly 0.09, while the vertical gaps must exceed it.
        /// </summary>
        private const float m_ThresholdMinSize = 0.09f;

        /// <summary>
        /// Outputs of the last layout. Both start empty, so the getters return empty lists before
        /// the first SetLayout call.
        /// </summary>
        private List<Rect> m_Placement = new List<Rect>();
        private List<Rect> m_DecoPlacement = new List<Rect>();
    }
}
