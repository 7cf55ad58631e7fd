/*
 * A view that exposes a settable synchronization state for display.
 */
using Ralvania.Synchronization;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public interface ISynchronizationStatusView : IView
    {
        SynchronizationState State { get; set; }
    }
}
