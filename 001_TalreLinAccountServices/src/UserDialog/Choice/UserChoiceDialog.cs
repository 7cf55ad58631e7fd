/*
 * A yes/no dialog that sends true on confirm and false on cancel to the observer it gets when a
 * request is subscribed, then completes that observer. The cancel, close and overlay controls are
 * enabled and wired only for cancellable requests. An optional first argument switches a progress
 * view on. Escape counts as cancel when the request is cancellable and as confirm otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.UserDialog.Choice
{
  public class
    UserChoiceDialog : UserDialog<bool>
  {
    [SerializeField] private Button okButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button overlayButton;
    [SerializeField] private valrovia.ViewSystem.View progress;

    private IObserver<bool> observer;

    protected override void
      OnRequestSubscribed(IObserver<bool> observer, string title, string message, string ok, string cancel, params object[] args)
    {
      // The observer is kept because the answer arrives later, from a button click.
      this.observer = observer;

      this.cancelButton.gameObject.SetActive(this.Cancellable);
      this.closeButton.gameObject.SetActive(this.Cancellable);
      this.overlayButton.interactable = this.Cancellable;

      this.okButton.GetComponentInChildren<Text>().text = ok;
      // Listeners are added on every request, so ClearListeners must remove them after an answer
      // or disposal; otherwise handlers from one request stay attached to the buttons.
      this.okButton.onClick.AddListener(HandleConfirmation);

      if (this.Cancellable)
      {
        this.cancelButton.GetComponentInChildren<Text>(true).text = cancel;
        this.cancelButton.onClick.AddListener(HandleCancellation);
        this.closeButton.onClick.AddListener(HandleCancellation);
        this.overlayButton.onClick.AddListener(HandleCancellation);
      }

      // Only the first extra argument is read, and it is cast to bool when present;
      // RequestChoice(..., true) passes true here and shows the progress view.
      var showProgress = args.Length > 0 && (bool)args[0];
      this.progress.gameObject.SetActive(showProgress);
    }

    protected override void
      OnRequestDisposed()
    {
      this.ClearListeners();
    }

    protected override void
      OnRequestEscaped()
    {
      if (this.Cancellable)
        this.HandleCancellation();
      else
        this.HandleConfirmation();
    }

    private void
      ClearListeners()
    {
      this.okButton.onClick.RemoveAllListeners();
      this.cancelButton.onClick.RemoveAllListeners();
      this.closeButton.onClick.RemoveAllListeners();
      this.overlayButton.onClick.RemoveAllListeners();
    }

    private void
      HandleConfirmation()
    {
      // The answer is sent, then completion, and then the listeners are detached, so a second
      // click cannot send another value after completion.
      this.observer.OnNext(true);
      this.observer.OnCompleted();
      this.ClearListeners();
    }

    private void
      HandleCancellation()
    {
      this.observer.OnNext(false);
      this.observer.OnCompleted();
      this.ClearListeners();
    }
  }
}
