/*
 * Defines the snap directions, and a model block with an integer value, vertical and X flags, and
 * a snap orientation.
 */
namespace TalreLin.School.Core.Tools.Model
{
    public enum SnapOrientation
    {
        UP, LEFT, DOWN, RIGHT, MIDDLE
    }

    public interface IModelBlock
    {
        int ModelValue { get; }
        bool IsVertical { get; }
        bool IsX { get; }
        SnapOrientation SnapOrientation { get; }
    }
}
