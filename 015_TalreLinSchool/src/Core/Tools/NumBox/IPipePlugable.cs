/*
 * Implemented by objects that can be plugged into a pipe through PlugInPipe.
 */
namespace TalreLin.School.Core.Tools.NumBox
{
    public interface IPipePlugable
    {
        void PlugInPipe();
    }
}
