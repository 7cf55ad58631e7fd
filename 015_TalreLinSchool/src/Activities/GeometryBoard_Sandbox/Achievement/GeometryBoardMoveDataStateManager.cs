/*
 * Builds a move-data snapshot by reading the injected board's current data through GetState; only
 * reading is supported.
 */
using VALROVIA.Core;
using UnityEngine;
using Zenject;

using VALROVIA.GeometryBoard;
namespace TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement
{
    public class GeometryBoardMoveDataStateManager : MonoBehaviour, IStateable<GeometryBoardMoveDataState>
    {
        [Inject] private GeometryBoardMain geometryBoardMain;

        public void SetState(GeometryBoardMoveDataState state)
        {
            throw new System.NotSupportedException();
        }

        public GeometryBoardMoveDataState GetState()
        {
            // The new state takes the map mode and the sticker list reference straight from the
            // board data. The list is not copied, so later changes to that list show in the
            // snapshot.
            GeometryBoardMoveDataState state = new GeometryBoardMoveDataState();
            GeometryBoardData geometryboardData = geometryBoardMain.GetGeoBoardDataFromBoard();

            state.mapMode = geometryboardData.mapMode;
            state.stickerDatas = geometryboardData.stickerDatas;
            return state;
        }
    }
}
