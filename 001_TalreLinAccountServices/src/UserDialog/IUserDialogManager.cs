/*
 * Routes typed dialog requests, each returning an observable, and keeps providers that can be
 * added, removed and queried. It also counts and destroys open requests, and it is initialized and
 * disposed by the container.
 */
using System;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    public interface IUserDialogManager : IInitializable, IDisposable
    {
        IObservable<T> Request<T>(string title, string message, string ok, string cancel, params object[] args);
        void DestroyAllRequests();
        int RequestCount { get; }
        void AddProvider(IUserDialogProvider provider);
        void RemoveProvider(IUserDialogProvider provider);
        bool HasProvider(IUserDialogProvider provider);
    }
}
