/*
 * Geometry helpers for blocks on a unit grid. Each block starts at its position, and its Value is
 * its length: vertical for the column functions, horizontal for the Lines variants. They test
 * whether two blocks touch end to end or overlap, and group blocks into columns or rows keyed by
 * the floored coordinate and sorted along it. They also sum integer values and collect the chain
 * of blocks reachable from one block through touching, non-overlapping neighbours. Most entry
 * points first pass the given list through AppUtils.CleanListMh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model
{
    public static class ModelUtils
    {
        /// <summary>
        /// Blocks must be in the same or a neighbouring column, with the x distance rounding to at
        /// most 1. In the same column, the higher block must start no later than the lower one
        /// ends: lower at y 2 with value 3 and higher at y 5 gives 5 - 5 = 0, which passes. In
        /// neighbouring columns the higher block must start at least one unit before that end, so
        /// the same pair one column apart fails.
        /// </summary>
        public static bool AreAdjacent(ValuableBase _vlb1, ValuableBase _vlb2)
        {
            var blnRet = false;
            if (_vlb1 != null && _vlb2 != null)
            {
                // When both y values are equal, _vlb2 is taken as the lower block.
                var vlbLower = _vlb1.transform.position.y < _vlb2.transform.position.y ? _vlb1 : _vlb2;
                var vlbHigher = vlbLower == _vlb1 ? _vlb2 : _vlb1;
                var valDist = Mathf.RoundToInt(Mathf.Abs(_vlb1.transform.position.x - _vlb2.transform.position.x));
                blnRet = valDist <= 1;
                blnRet &= Mathf.RoundToInt(vlbHigher.transform.position.y) - Mathf.RoundToInt(vlbLower.transform.position.y + vlbLower.Value) <= (valDist == 0 ? Mathf.Epsilon : -1);
            }
            return blnRet;
        }

        /// <summary>
        /// The same rule turned a quarter: rows within one unit of each other, comparing the right
        /// block's x with the left block's x plus its Value.
        /// </summary>
        public static bool AreAdjacentLines(ValuableBase _vlb1, ValuableBase _vlb2)
        {
            var blnRet = false;
            if (_vlb1 != null && _vlb2 != null)
            {
                var vlbLeft = _vlb1.transform.position.x < _vlb2.transform.position.x ? _vlb1 : _vlb2;
                var vlbRight = vlbLeft == _vlb1 ? _vlb2 : _vlb1;
                var valDist = Mathf.RoundToInt(Mathf.Abs(_vlb1.transform.position.y - _vlb2.transform.position.y));
                blnRet = valDist <= 1;
                blnRet &= Mathf.RoundToInt(vlbRight.transform.position.x) - Mathf.RoundToInt(vlbLeft.transform.position.x + vlbLeft.Value) <= (valDist == 0 ? Mathf.Epsilon : -1);
            }
            return blnRet;
        }

        /// <summary>
        /// Requires the same column and the higher block starting more than 0.01 below the lower
        /// block's end, which is a real overlap. Ends that just touch (difference 0) do not count.
        /// Lower at y 0 with value 4 and higher at y 3 gives -1, so they overlap.
        /// </summary>
        public static bool AreSuperposed(ValuableBase _vlb1, ValuableBase _vlb2)
        {
            var blnRet = false;
            if (_vlb1 != null && _vlb2 != null)
            {
                var vlbLower = _vlb1.transform.position.y < _vlb2.transform.position.y ? _vlb1 : _vlb2;
                var vlbHigher = vlbLower == _vlb1 ? _vlb2 : _vlb1;
                blnRet = Mathf.RoundToInt(Mathf.Abs(_vlb1.transform.position.x - _vlb2.transform.position.x)) == 0;
                blnRet &= vlbHigher.transform.position.y - (vlbLower.transform.position.y + vlbLower.Value) < -0.01f;
            }
            return blnRet;
        }

        public static bool AreSuperposedLines(ValuableBase _vlb1, ValuableBase _vlb2)
        {
            var blnRet = false;
            if (_vlb1 != null && _vlb2 != null)
            {
                var vlbLeft = _vlb1.transform.position.x < _vlb2.transform.position.x ? _vlb1 : _vlb2;
                var vlbRight = vlbLeft == _vlb1 ? _vlb2 : _vlb1;
                blnRet = Mathf.RoundToInt(Mathf.Abs(_vlb1.transform.position.y - _vlb2.transform.position.y)) == 0;
                // The blocks are ordered by x, so this measures overlap along the row.
                blnRet &= vlbRight.transform.position.x - (vlbLeft.transform.position.x + vlbLeft.Value) < -0.01f;
            }
            return blnRet;
        }

        /// <summary>
        /// Orders blocks by y for List.Sort. Differences are floored, so a gap of -0.3 gives -1,
        /// while 0.3 gives 0 and counts as equal.
        /// </summary>
        public static int CompareVlb(ValuableBase _v1, ValuableBase _v2)
        {
            return Mathf.Clamp(Mathf.FloorToInt(_v1.transform.position.y - _v2.transform.position.y), -1, 1);
        }

        public static int CompareVlbLines(ValuableBase _v1, ValuableBase _v2)
        {
            return Mathf.Clamp(Mathf.FloorToInt(_v1.transform.position.x - _v2.transform.position.x), -1, 1);
        }

        /// <summary>
        /// Keys are floored x values, so 2.0 and 2.9 share column 2 and -0.5 goes to column -1.
        /// Each column is then sorted from bottom to top.
        /// </summary>
        public static Dictionary<int, List<ValuableBase>> ComputeDCol(List<ValuableBase> _lVlb)
        {
            var dRet = new Dictionary<int, List<ValuableBase>>();
            AppUtils.CleanListMh(_lVlb);
            for (var valCpt = 0; valCpt < _lVlb.Count; valCpt++)
            {
                var valCol = Mathf.FloorToInt(_lVlb[valCpt].transform.position.x);
                if (!dRet.ContainsKey(valCol))
                {
                    dRet.Add(valCol, new List<ValuableBase>());
                }

                dRet[valCol].Add(_lVlb[valCpt]);
            }

            foreach (var key in dRet.Keys)
            {
                dRet[key].Sort(CompareVlb);
            }

            return dRet;
        }

        public static Dictionary<int, List<ValuableBase>> ComputeDLines(List<ValuableBase> _lVlb)
        {
            var dRet = new Dictionary<int, List<ValuableBase>>();
            AppUtils.CleanListMh(_lVlb);
            for (var valCpt = 0; valCpt < _lVlb.Count; valCpt++)
            {
                var valLine = Mathf.FloorToInt(_lVlb[valCpt].transform.position.y);
                if (!dRet.ContainsKey(valLine))
                {
                    dRet.Add(valLine, new List<ValuableBase>());
                }

                dRet[valLine].Add(_lVlb[valCpt]);
            }

            foreach (var key in dRet.Keys)
            {
                dRet[key].Sort(CompareVlbLines);
            }

            return dRet;
        }

        /// <summary>
        /// Sums IntValue, not Value; an empty list gives 0.
        /// </summary>
        public static int SumLVlb(List<ValuableBase> _lvlb)
        {
            AppUtils.CleanListMh(_lvlb);
            var valSum = 0;
            for (var valCpt = 0; valCpt < _lvlb.Count; valCpt++)
            {
                valSum += _lvlb[valCpt].IntValue;
            }

            return valSum;
        }

        /// <summary>
        /// Returns the keys in ascending order, so columns {3, -1, 0} become [-1, 0, 3].
        /// </summary>
        public static List<int> GetLColIdx(Dictionary<int, List<ValuableBase>> _dCol)
        {
            var lRet = _dCol.Keys.ToList();
            lRet.Sort();
            return lRet;
        }

        /// <summary>
        /// The result starts with _vlb itself, even if it is not in the pool, followed by blocks in
        /// depth-first discovery order.
        /// </summary>
        public static List<ValuableBase> GetAdjacentVlb(ValuableBase _vlb, List<ValuableBase> _pool)
        {
            AppUtils.CleanListMh(_pool);
            var lRet = new List<ValuableBase>();
            GetAdjacentVlb_LL(_vlb, _pool, ref lRet);
            return lRet;
        }

        public static List<ValuableBase> GetAdjacentLinesVlb(ValuableBase _vlb, List<ValuableBase> _pool)
        {
            AppUtils.CleanListMh(_pool);
            var lRet = new List<ValuableBase>();
            GetAdjacentVlbLines_LL(_vlb, _pool, ref lRet);
            return lRet;
        }

        /// <summary>
        /// Depth-first flood fill. A pool block joins when it is not yet collected, touches the
        /// block being expanded, and overlaps none already collected; the Contains check prevents
        /// revisiting. Because the overlap test uses what has been collected so far, the result can
        /// depend on pool order.
        /// </summary>
        private static void GetAdjacentVlb_LL(ValuableBase _vlb, List<ValuableBase> _pool, ref List<ValuableBase> _lvlb)
        {
            _lvlb.Add(_vlb);
            for (var valCptPool = 0; valCptPool < _pool.Count; valCptPool++)
            {
                if (!_lvlb.Contains(_pool[valCptPool]) && AreAdjacent(_vlb, _pool[valCptPool]) && !SuperposedWith(_lvlb, _pool[valCptPool]))
                {
                    GetAdjacentVlb_LL(_pool[valCptPool], _pool, ref _lvlb);
                }
            }
        }

        private static void GetAdjacentVlbLines_LL(ValuableBase _vlb, List<ValuableBase> _pool, ref List<ValuableBase> _lvlb)
        {
            _lvlb.Add(_vlb);
            for (var valCptPool = 0; valCptPool < _pool.Count; valCptPool++)
            {
                if (!_lvlb.Contains(_pool[valCptPool]) && AreAdjacentLines(_vlb, _pool[valCptPool]) && !SuperposedLinesWith(_lvlb, _pool[valCptPool]))
                {
                    GetAdjacentVlbLines_LL(_pool[valCptPool], _pool, ref _lvlb);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as _input overlaps any pool block, and false for an empty pool. A
        /// block tested against itself overlaps only when its Value exceeds 0.01.
        /// </summary>
        public static bool SuperposedWith(List<ValuableBase> _pool, ValuableBase _input)
        {
            AppUtils.CleanListMh(_pool);
            var blnRet = false;
            for (var valCptPool = 0; valCptPool < _pool.Count; valCptPool++)
            {
                if (AreSuperposed(_input, _pool[valCptPool]))
                {
                    blnRet = true;
                    break;
                }
            }

            return blnRet;
        }

        /// <summary>
        /// The row counterpart of SuperposedWith, built on AreSuperposedLines.
        /// </summary>
        public static bool SuperposedLinesWith(List<ValuableBase> _pool, ValuableBase _input)
        {
            AppUtils.CleanListMh(_pool);
            var blnRet = false;
            for (var valCptPool = 0; valCptPool < _pool.Count; valCptPool++)
            {
                if (AreSuperposedLines(_input, _pool[valCptPool]))
                {
                    blnRet = true;
                    break;
                }
            }

            return blnRet;
        }
    }
}
