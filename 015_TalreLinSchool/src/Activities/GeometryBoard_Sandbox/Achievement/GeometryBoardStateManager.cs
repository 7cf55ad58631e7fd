/*
 * Reads and restores the full geometry board data as a state through the injected
 * GeometryBoardMain.
 */
using System;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.GeometryBoard;
using Zenject;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement
{
    [Serializable]
    public class GeometryBoardState : IEquatable<GeometryBoardState>, IComparable<GeometryBoardState>
    {
        public GeometryBoardData data = new GeometryBoardData();
        public bool checkCoordinateOnly = false;

        public int CompareTo(GeometryBoardState other)
        {
            throw new System.NotSupportedException();
        }

        public bool Equals(GeometryBoardState other)
        {
            // The flag on the other state, not on this one, decides whether only coordinates are
            // compared; otherwise the full data must be equal.
            if(other.checkCoordinateOnly)
            {
                return this.data.CoordEquals(other.data);
            }
            return this.data.Equals(other.data);
        }
    }
    
    public class GeometryBoardStateManager : MonoBehaviour, IStateable<GeometryBoardState>
    {
        [Inject] private GeometryBoardMain geometryBoardMain;

        public GeometryBoardState GetState()
        {
            // The new state keeps checkCoordinateOnly false.
            return new GeometryBoardState { data = geometryBoardMain.GetGeoBoardDataFromBoard() };
        }

        public void SetState(GeometryBoardState state)
        {
            geometryBoardMain.SetGeoBoardData(state.data);
        }
    }
}
