/*
 * Validates one snap result, returning an enumerator of SnapDragResult values that callers step
 * through.
 */
namespace VALROVIA.NumberLine.Strategy.Snap
{
    using System.Collections.Generic;

    public interface ISnapPointValidator
    {
        IEnumerator<SnapDragResult> ValidatePoint( SnapDragResult _snapDragResult );
    }
}
