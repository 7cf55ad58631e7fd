namespace VALROVIA.Core
{
    /// <summary>
    /// An object whose whole state can be taken out and put back, e.g. to store it.
    /// </summary>
    public interface IStateable<T>
    {
        T GetState();
        void SetState(T state);
    }
}
