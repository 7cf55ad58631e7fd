/*
 * Sets up a drawing sandbox. After the base setup and config initialization, it takes the config's
 * target board, empties the points of every pencil in a copy of it, and loads that copy onto the
 * board. Whenever a pencil stops moving, the pencil state at its grid cell is looked up on the
 * current board, and a success message is logged if the target contains it.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.DrawBoard;
using UnityEngine;

namespace TalreLin.School.Activities.AlgoDraw_Sandbox
{
    public class AlgoDrawSandbox : ActivitySandboxController<AlgoDrawSandboxConfig>
    {
        [SerializeField] private DrawBoard drawBoard = default;

        public override void Configure(AlgoDrawSandboxConfig config)
        {
            base.Configure(config);
            
            config.Initialize();

            DrawBoardState target = config.TargetDrawBoard;
            // Pencils are kept but their points are cleared, so the board starts with the target's
            // pencil setup and nothing drawn.
            DrawBoardState blank = target.Clone();
            foreach(DrawPencilState pencil in blank.pencils)
            {
                pencil.points.Clear();
            }
            drawBoard.SetState(blank);


            
            drawBoard.OnPencilMoveEnd += (pencil) =>
            {
                
                Vector2Int coordinates = drawBoard.Board.GetCoordinatesFromPosition(pencil.transform.position);

                DrawPencilState drawPencilState = drawBoard.GetState().GetPencilFromCoordinates(coordinates);
                if (target.ContainsPencil(drawPencilState))
                {
                    Debug.Log("Success!");
                }
            };
        }
    }
}
