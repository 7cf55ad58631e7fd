namespace TalreLin.ApplicationEvents {
    /// <summary>
    /// Marker for the handlers ApplicationEventManager dispatches to: sleep and resume handlers.
    /// </summary>
    public interface IApplicationEventHandler {
    }
}
