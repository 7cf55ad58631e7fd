/*
 * Base dialog view that can be disposed and reports whether it is waiting for the user and whether
 * it can be cancelled.
 */
using System;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.UserDialog
{
    public interface IUserDialog : IView, IDisposable
    {
        bool IsWaitingForUser { get; }
        bool Cancellable { get; }
    }
}
