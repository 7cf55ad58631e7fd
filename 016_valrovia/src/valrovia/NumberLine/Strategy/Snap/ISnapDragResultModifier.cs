/*
 * An IDataModifier specialised to SnapDragResult values.
 */
namespace VALROVIA.NumberLine.Strategy.Snap
{
    public interface ISnapDragResultModifier : IDataModifier<SnapDragResult>
    {
    }
}
