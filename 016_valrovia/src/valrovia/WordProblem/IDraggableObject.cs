/*
 * Internal to the assembly: dragging is split into start, move and end calls with 2D positions.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    internal interface IDraggableObject
    {
        void StartMove(Vector2 pos);
        void Move(Vector2 pos);
        void EndMove();
    }
}
