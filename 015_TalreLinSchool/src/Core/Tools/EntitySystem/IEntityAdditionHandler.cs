/*
 * Generic callback for added entities, contravariant in T.
 */
namespace TalreLin.School.Core.Tools.EntitySystem
{
    public interface IEntityAdditionHandler<in T>
    {
        void OnEntityAdded(T entity);
    }
}
