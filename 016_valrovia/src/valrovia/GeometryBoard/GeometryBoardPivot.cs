using UnityEngine;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// The square board's handles: dragging a Move handle slides the pegs, dragging a Scale handle
    /// spreads them from the board's corner. The controller ends the gesture with
    /// GeometryBoardMain.OnFinishChangeBoard, which aligns the board, then calls OnDragEnd.
    /// </summary>
    public class GeometryBoardPivot : MonoBehaviour
    {
        GeometryBoardSquare board;
        GeometryBoardPivotObject dragPivot;
        Vector2 dragStartPos, boardStartOrigin, pivotStartLocalPos;
        float boardStartSpace;

        void Awake()
        {
            board = GetComponentInParent<GeometryBoardSquare>();
        }

        public void SetDragPivot(GeometryBoardPivotObject pivot, Vector2 hitPos)
        {
            dragPivot = pivot;
            dragStartPos = hitPos;
            pivotStartLocalPos = pivot.transform.localPosition;
            boardStartOrigin = board.FreeOrigin;
            boardStartSpace = board.gridSpace;
        }

        public void OnDragging(Vector2 pos)
        {
            if (dragPivot == null) return;
            Vector2 delta = pos - dragStartPos;
            dragPivot.transform.position = new Vector3(pos.x, pos.y, dragPivot.transform.position.z);
            // Pointer positions are world positions; the pegs are laid out in the board's units.
            Vector2 localDelta = board.transform.InverseTransformVector(delta);
            if (dragPivot.mode == MoveBoardModes.Move)
            {
                board.SetFreeLayout(boardStartOrigin + localDelta, boardStartSpace);
            }
            else
            {
                // The Scale handle sits on the board's far corner: moving it along the diagonal
                // stretches the diagonal, and the spacing with it.
                float diagonal = boardStartSpace * (board.coordRange - 1) * Mathf.Sqrt(2);
                float grow = Vector2.Dot(localDelta, new Vector2(1, 1).normalized);
                board.SetFreeLayout(boardStartOrigin, boardStartSpace * (diagonal + grow) / diagonal);
            }
        }

        public void OnDragEnd()
        {
            if (dragPivot == null) return;
            dragPivot.transform.localPosition = pivotStartLocalPos;
            dragPivot = null;
        }

        public void ActiveColliders(bool active)
        {
            foreach (var pivot in GetComponentsInChildren<GeometryBoardPivotObject>())
            {
                pivot.myCol.enabled = active;
            }
        }
    }
}
