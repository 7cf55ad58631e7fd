/*
 * For each subscription, a per-type factory creates a dialog from a prefab, shows it, passes the
 * dialog's result to the subscriber and destroys the dialog afterwards. The provider registers
 * itself with the manager on Start and unregisters on destroy, disposing any requests still open.
 * Destruction hides the dialog first and removes its object half a second later.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
  public abstract class
    UserDialogProvider<T>: MonoBehaviour, IUserDialogProvider<T>
  {
    public Type RequestType => typeof(T);

    [Inject] private   IInstantiator      injector;
    [Inject] private   IUserDialogManager manager;
    [SerializeField] private UserDialog   userDialogPrefab;

    protected bool cancellable;

    // The dialogs currently are being requested
    private readonly CompositeDisposable requests = new CompositeDisposable();

    protected virtual void
      Start()
    {
      this.manager.AddProvider(this);
    }

    protected virtual void
      OnDestroy()
    {
      this.manager?.RemoveProvider(this);
      // Disposing here ends every dialog still open from this provider.
      this.requests.Dispose();
    }

    public virtual IObservable<T>
      Request(string title, string message, string ok, string cancel, params object[] args)
    {
      return Observable.Create<T>(o =>
      {
        // Instantiating through the injector gives the new dialog its injections; the cast yields
        // null when the prefab's dialog is not a UserDialog<T> for this T.
        var userDialog = this.injector.InstantiatePrefabForComponent<UserDialog>(this.userDialogPrefab, this.transform) as UserDialog<T>;
        if (!userDialog)
        {
          o.OnError(
            new InvalidOperationException("The prefab " +
                                          this.userDialogPrefab.name +
                                          " is not of the adequate type " +
                                          typeof(UserDialog<T>).Name));
          return Disposable.Empty;
        }

        userDialog.SetVisible(true);
        var request = userDialog
          .DisplayRequest(title, message, ok, cancel, args)
          .DoOnTerminate(() => this.StartCoroutine(this.Destroy(userDialog)))
          .Subscribe(o);

        this.requests.Add(request);

        return Disposable.Create(() =>
        {
          // StartCoroutine needs an active object, so when the provider is inactive or destroyed,
          // unsubscribing skips destroying the dialog.
          if (this.gameObject && this.gameObject.activeInHierarchy)
            this.StartCoroutine(this.Destroy(userDialog));

          this.requests.Remove(request);
        });
      });
    }

    private IEnumerator
      Destroy(UserDialog dialog)
    {
      dialog.SetVisible(false);
      // The hidden dialog stays in the scene for half a second before its object is destroyed.
      yield return new WaitForSeconds(0.5f);
      Destroy(dialog.gameObject);
    }
  }
}
