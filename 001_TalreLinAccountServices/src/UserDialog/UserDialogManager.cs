/*
 * Routes dialog requests by result type to one registered provider per type, and tracks live
 * subscriptions so they can be torn down together. Providers come from the injected list during
 * Initialize and can also be added or removed later. Registering a type twice, or removing a type
 * that was never registered, throws. Request checks the map when it is called but looks up the
 * provider only when the result is subscribed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
  public class
    UserDialogManager: MonoBehaviour, IUserDialogManager, IInitializable
  {
    // Map for UserDialog request types and the provider
    private readonly Dictionary<Type, IUserDialogProvider> providerMap = new Dictionary<Type, IUserDialogProvider>();

    // The dependency containing the providers.
    [Inject] private List<IUserDialogProvider> providers;

    // The requests being handled in this moment
    private readonly CompositeDisposable requests = new CompositeDisposable();

    public Transform Container => this.transform;

    /// <summary>
    /// Counts subscriptions that have started and not yet been disposed.
    /// </summary>
    public int RequestCount => this.requests.Count;

    public IObservable<T>
      Request<T>(string title, string message, string ok, string cancel, params object[] args)
    {
      // An unknown type gives an observable that errors on subscription instead of throwing here.
      if (!this.providerMap.ContainsKey(typeof(T)))
        return Observable.Throw<T>(
          new ArgumentException(
            "Impossible to create a user dialog request for type " +
            typeof(T).Name)
        );

      return Observable.Create<T>(o =>
      {
        var provider = this.providerMap[typeof(T)] as IUserDialogProvider<T>;
        // Each subscription is tracked, so DestroyAllRequests and Dispose can cancel it; disposing
        // it reaches the provider, which destroys the dialog.
        var request = provider.Request(title, message, ok, cancel, args).Subscribe(o);
        this.requests.Add(request);

        // CompositeDisposable.Remove also disposes the removed subscription, so unsubscribing
        // cancels the provider request too.
        return Disposable.Create(() => this.requests.Remove(request));
      });
    }

    public void
      DestroyAllRequests()
    {
      // Clear disposes every tracked subscription but leaves the set usable; after Dispose, any
      // later addition is disposed immediately.
      this.requests.Clear();
    }

    public void
      AddProvider(IUserDialogProvider provider)
    {
      if (this.providerMap.ContainsKey(provider.RequestType))
        throw new ArgumentException(
          "The user dialog request type " +
          provider.RequestType.Name +
          " has already a provider");

      this.providerMap[provider.RequestType] = provider;
    }

    public void
      RemoveProvider(IUserDialogProvider provider)
    {
      if (!this.providerMap.ContainsKey(provider.RequestType))
        throw new ArgumentException(
          "The user dialog request type " +
          provider.RequestType.Name +
          " does not have a provider to remove");

      this.providerMap.Remove(provider.RequestType);
    }

    public bool
      HasProvider(IUserDialogProvider provider)
    {
      return this.providerMap.ContainsKey(provider.RequestType);
    }

    public void
      Initialize()
    {
      // Each injected provider is registered, and a result type that appears twice throws from
      // AddProvider.
      foreach (IUserDialogProvider provider in this.providers)
        this.AddProvider(provider);
    }

    public void
      Dispose()
    {
      this.requests.Dispose();
    }
  }
}
