/*
 * Contract for an update-notifier view: a settable state telling whether an update exists and
 * whether it was seen, plus a click event.
 */
using System;

namespace TalreLin.AccountServices.AppVersion.UpdateNotifier
{
    public enum AppUpdateNotifierViewState
    {
        UpToDate,
        AvailableUpdate,
        AvailableUpdateSeen
    }

    public interface IAppUpdateNotifierView
    {
        AppUpdateNotifierViewState State { get; set; }
        event Action OnClick;
    }
}
