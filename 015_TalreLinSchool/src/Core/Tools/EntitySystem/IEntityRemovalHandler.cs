/*
 * Generic callback for removed entities, contravariant in T.
 */
namespace TalreLin.School.Core.Tools.EntitySystem
{
    public interface IEntityRemovalHandler<in T>
    {
        void OnEntityRemoved(T entity);
    }
}
