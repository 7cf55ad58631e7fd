/*
 * Captures the geometry board as a list of shape types only, so two boards can be compared by
 * which shapes they hold. GetState reads the board data through the injected GeometryBoardMain and
 * keeps each elastic's geometry type. Equals rebuilds board data from both type lists and compares
 * them with TypeEquals. When they differ, it logs both lists as an error. CompareTo and SetState
 * throw NotSupportedException, so this state can be read and compared but not ordered or applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.GeometryBoard;
using Zenject;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement
{
    [Serializable]
    public class GeometryBoardShapeState : IEquatable<GeometryBoardShapeState>, IComparable<GeometryBoardShapeState>
    {
        public List<GeometryTypes> shapeTypeList = new List<GeometryTypes>();

        public bool Equals(GeometryBoardShapeState other)
        {
            var myData = this.ToData();
            var otherData = other.ToData();
            // The log only runs on a mismatch; the lists are written as comma-joined types with a
            // trailing comma, such as "[A,B,]".
            if(!myData.TypeEquals(otherData))
            {
                var myTypes = "";
                foreach(var item in myData.elasticDatas)
                {
                    myTypes += item.geometryType.ToString() + ",";
                }

                var otherTypes = "";
                foreach(var item in otherData.elasticDatas)
                {
                    otherTypes += item.geometryType.ToString() + ",";
                }
                Debug.LogError("ShapeType [" + myTypes + "] is not equals to [" + otherTypes + "]");
            }
            return myData.TypeEquals(otherData);
        }

        /// <summary>
        /// Each ElasticData gets only its geometry type, so only a type comparison between such
        /// data makes sense.
        /// </summary>
        public GeometryBoardData ToData()
        {
            var geoBoardData = new GeometryBoardData();
            foreach(var type in shapeTypeList)
            {
                var elasticData = new GeometryBoardData.ElasticData();
                elasticData.geometryType = type;
                geoBoardData.elasticDatas.Add(elasticData);
            }
            return geoBoardData;
        }

        public int CompareTo(GeometryBoardShapeState other)
        {
            throw new NotSupportedException();
        }
    }

    public class GeometryBoardShapeStateManager : MonoBehaviour, IStateable<GeometryBoardShapeState>
    {
        [Inject] private GeometryBoardMain geometryBoardMain;

        public GeometryBoardShapeState GetState()
        {
            GeometryBoardShapeState state = new GeometryBoardShapeState();
            var data = geometryBoardMain.GetGeoBoardDataFromBoard();
            foreach(var elasticData in data.elasticDatas)
            {
                state.shapeTypeList.Add(elasticData.geometryType);
            }
            return state;
        }

        public void SetState(GeometryBoardShapeState state)
        {
            throw new NotSupportedException();
        }
    }
}
