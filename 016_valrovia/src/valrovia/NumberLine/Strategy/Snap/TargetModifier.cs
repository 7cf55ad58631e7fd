/*
 * Modifier whose ModifyData has an empty body, so results pass through unchanged.
 */
namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class TargetModifier : SnapDragResultModifier
    {
        public override void ModifyData(ref SnapDragResult _snapDragResult)
        {
        }
    }
}
