/*
 * Passes Unity deep link URLs to registered IDeepLinkListener objects. Zenject supplies the first
 * listeners. Initialize subscribes to Application.deepLinkActivated and also handles the URL the
 * app was launched with, while SimulateDeepLink sends a URL down the same path. Listeners can be
 * added or removed later, and each URL reaches them in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Diagnostics
{

    public class DeepLinkManager : IInitializable
    {
        private readonly List<IDeepLinkListener> listeners = new List<IDeepLinkListener>();

        public DeepLinkManager(IEnumerable<IDeepLinkListener> listeners)
        {
            // The injected sequence is copied into a list this class owns, so AddListener and
            // RemoveListener change only that list.
            this.listeners.AddRange(listeners);
        }

        public void Initialize()
        {
            Debug.Log($"===> Deep link initialize: url {Application.absoluteURL} with {listeners.Count} listeners");
            Application.deepLinkActivated += OnDeepLinkHandler;

            // in case the game is started from a deep link, handle it here
            if(!string.IsNullOrEmpty(Application.absoluteURL)) {
                OnDeepLinkHandler(Application.absoluteURL);
            }
        }

        public void SimulateDeepLink(string url)
        {
            OnDeepLinkHandler(url);
        }

        private void OnDeepLinkHandler(string url)
        {
            Debug.Log("===> Deep link activated: url " + url);

            foreach(var listener in listeners)
            {
                Debug.Log("===> Deep link activated: url " + url + " for listener " + listener.GetType().Name);
                // Listeners must not call AddListener or RemoveListener from here, because
                // changing the list during foreach makes List throw InvalidOperationException.
                listener.OnDeepLinkActivated(url);
            }
        }

        public void AddListener(IDeepLinkListener listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(IDeepLinkListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
