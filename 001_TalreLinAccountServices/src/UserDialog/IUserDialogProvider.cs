/*
 * Dialog providers: the non-generic base reports its request Type, and the generic one creates
 * requests that return an observable of T.
 */
using System;

namespace TalreLin.AccountServices.UserDialog
{
    public interface IUserDialogProvider
    {
        Type RequestType { get; }
    }

    public interface IUserDialogProvider<T> : IUserDialogProvider
    {
        IObservable<T> Request(string title, string message, string ok, string cancel, params object[] args);
    }
}
