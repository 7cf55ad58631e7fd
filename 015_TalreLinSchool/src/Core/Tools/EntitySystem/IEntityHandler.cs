namespace TalreLin.School.Core.Tools.EntitySystem
{
    /// <summary>
    /// Marks a handler of entities of type T (the removal and addition handlers say what it does).
    /// </summary>
    public interface IEntityHandler<in T>
    {
    }
}
