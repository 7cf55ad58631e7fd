/*
 * Lists the noom fence display styles: nooms, dots or laser.
 */
namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public enum NoomFenceDisplayerType
    {
        NOOMS, DOTS, LASER
    }
}
