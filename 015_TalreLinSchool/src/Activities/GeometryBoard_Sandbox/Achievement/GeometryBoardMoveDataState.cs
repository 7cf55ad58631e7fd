/*
 * Snapshot of a geometry board's map mode and sticker list that is compared through the board's
 * own move-data equality, so two snapshots count as equal when their board data match by that rule
 * rather than by reference.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using VALROVIA.GeometryBoard;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement
{
    [Serializable]
    public class GeometryBoardMoveDataState: IEquatable<GeometryBoardMoveDataState>, IComparable<GeometryBoardMoveDataState>
    {
        public MapMode mapMode;
        public List<StickerData> stickerDatas = new List<StickerData>();
        public int CompareTo(GeometryBoardMoveDataState other)
        {
            throw new NotSupportedException();
        }

        public bool Equals(GeometryBoardMoveDataState other)
        {
            // Both sides are first wrapped as board data so that MoveDataEquals decides equality.
            return ToData().MoveDataEquals(other.ToData());
        }

        /// <summary>
        /// The returned data holds the same sticker list instance as this state, not a copy.
        /// </summary>
        public GeometryBoardData ToData()
        {
            return new GeometryBoardData
            {
                mapMode = mapMode,
                stickerDatas = stickerDatas
            };
        }
    }
}
