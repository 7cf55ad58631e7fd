/*
 * Called each time the application goes from active to inactive.
 */
namespace TalreLin.ApplicationEvents {
    public interface IApplicationSleepHandler : IApplicationEventHandler {
        void OnApplicationSleep();
    }
}
