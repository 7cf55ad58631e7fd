namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// A handle of the board pivot, moving or scaling the board when dragged.
    /// </summary>
    public class GeometryBoardPivotObject : DraggableObject
    {
        public MoveBoardModes mode;
    }
}
