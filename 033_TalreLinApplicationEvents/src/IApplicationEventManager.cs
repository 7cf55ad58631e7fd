/*
 * Lets callers register or unregister resume handlers at runtime.
 */
namespace TalreLin.ApplicationEvents {
    public interface IApplicationEventManager {
        void Add(IApplicationResumeHandler handler);
        void Remove(IApplicationResumeHandler handler);
    }
}
