/*
 * Base view for modal dialogs. The non-generic part holds the waiting and cancellable flags, the
 * title and message texts, and a handle to the current request. The generic part turns the dialog
 * into an observable request. Subscribing fills the texts, sets the flags and hands the observer
 * to the subclass, while unsubscribing clears the waiting flag and lets the subclass clean up.
 * Each frame, an Escape key press is passed to the subclass.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.UserDialog
{
  public class
    UserDialog: View, IUserDialog
  {
    [Header("User Dialog")]
    // A bool to check if the app is waiting for user response
    [SerializeField] protected bool isWaitingForUser;
    [SerializeField] protected bool cancellable;
    [SerializeField] protected Text   title;
    [SerializeField] protected Text   message;

    public bool IsWaitingForUser => this.isWaitingForUser;

    public bool Cancellable => this.cancellable;

    /// <summary>
    /// It holds only the latest request; assigning a new handle replaces the old one without
    /// disposing it.
    /// </summary>
    protected readonly MultipleAssignmentDisposable request = new MultipleAssignmentDisposable();

    public void
      Dispose()
    {
      // Disposing the stored handle completes the current observer, which ends the request from
      // outside, and then the view is hidden.
      this.request.Disposable?.Dispose();
      this.SetVisible(false);
    }
  }

  public abstract class
    UserDialog<T>: UserDialog, IUserDialog<T>
  {
    public IObservable<T>
      DisplayRequest(string title, string message, string ok, string cancel, params object[] args)
    {
      return Observable.Create<T>(observer =>
      {
        this.isWaitingForUser   = true;
        // For example, the RequestChoice overload that passes null for cancel produces a
        // non-cancellable request.
        this.cancellable        = !String.IsNullOrEmpty(cancel);
        this.title.text         = title;
        this.message.text       = message;

        // Dispose uses this handle to complete the observer.
        this.request.Disposable = Disposable.Create(observer.OnCompleted);

        this.OnRequestSubscribed(observer, title, message, ok, cancel, args);

        // AddTo(this) ties this cleanup to the dialog's GameObject, so it also runs when the
        // dialog is destroyed.
        return Disposable
          .Create(() =>
          {
            this.isWaitingForUser = false;
            this.OnRequestDisposed();
          })
          .AddTo(this);
      });
    }

    protected virtual void
      Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
        this.OnRequestEscaped();
    }

    protected abstract void OnRequestSubscribed(IObserver<T> observer, string title, string message, string ok, string cancel, params object[] args);

    protected abstract void OnRequestDisposed();

    protected abstract void OnRequestEscaped();
  }
}
