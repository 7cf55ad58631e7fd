/*
 * Routes unhandled AppDomain exceptions into Unity's log while this component lives, subscribing
 * in Start and unsubscribing in OnDestroy. The handler is static.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public class ExceptionHandler : MonoBehaviour
    {
        public void Start()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Debug.LogException((Exception) args.ExceptionObject);
        }

        public void OnDestroy()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }
    }
}
