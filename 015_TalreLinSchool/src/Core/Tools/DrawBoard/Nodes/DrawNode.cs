/*
 * Moves every pencil on the board one grid step in a fixed direction. For each pencil it converts
 * the last grid coordinate and its neighbour into board positions, then tweens the pencil by their
 * difference over one second. All pencils animate together, and Execute then waits 1.1 seconds so
 * the tweens finish before the next node runs.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.DrawBoard.Nodes
{
    public class DrawNode : AlgoNode
    {
        public enum Direction
        {
            Up,
            Down,
            Right,
            Left,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        }

        [Inject] private DrawBoard drawBoard;
        private readonly Direction direction;


        public DrawNode(Direction direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Parsing ignores case, so "upleft" is accepted; an unknown name makes Enum.Parse throw.
        /// </summary>
        public DrawNode(string direction) : this((Direction) Enum.Parse(typeof(Direction), direction, true))
        {
        }

        public static Vector2Int GetVector(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    return Vector2Int.up;
                case Direction.Down:
                    return Vector2Int.down;
                case Direction.Right:
                    return Vector2Int.right;
                case Direction.Left:
                    return Vector2Int.left;
                case Direction.UpLeft:
                    // Diagonals combine both axes; UpLeft gives (-1, 1), so from (2, 3) the next
                    // point is (1, 4).
                    return Vector2Int.up + Vector2Int.left;
                case Direction.UpRight:
                    return Vector2Int.up + Vector2Int.right;
                case Direction.DownLeft:
                    return Vector2Int.down + Vector2Int.left;
                case Direction.DownRight:
                    return Vector2Int.down + Vector2Int.right;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        public override async UniTask Execute()
        {
            var v = GetVector(direction);

            foreach (var pencil in drawBoard.Pencils)
            {
                var pointsCoordinates = drawBoard.GetPencilPointsCoordinates(pencil);

                // A pencil with no coordinates starts from (0, 0).
                var last = pointsCoordinates.LastOrDefault();

                var nextPoint = last + v;

                var from = drawBoard.Board.GetPositionFromCoordinates(last);
                var to = drawBoard.Board.GetPositionFromCoordinates(nextPoint);

                // The tween is not awaited; the fixed delay below covers its one-second duration.
                pencil.AnimateDirection(to - from, 1)
                    .SetEase(Ease.InOutCubic);
            }

            await UniTask.Delay(TimeSpan.FromSeconds(1.1f));
        }
    }
}
