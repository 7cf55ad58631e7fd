/*
 * Selection contract: a read-only Selected flag, with Select and UnSelect to change it.
 */
namespace VALROVIA.NumberLine
{
    public interface ISelectable
    {
        bool Selected { get; }
        void Select();
        void UnSelect();
    }
}
