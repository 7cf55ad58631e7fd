/*
 * Defines a nested exception whose message reports an external app, given by its bundle id, as not
 * found, and a Launch method that logs the bundle id together with Application.platform.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public class ExternalApplicationLauncher
    {
        public class ExternalApplicationLaunchException : Exception
        {
            public ExternalApplicationLaunchException()
            { }

            public ExternalApplicationLaunchException(string bundleId)
                : base("External App " + bundleId + " not found.")
            { }

            /// <summary>
            /// This overload keeps the underlying cause as the inner exception.
            /// </summary>
            public ExternalApplicationLaunchException(string bundleId, Exception inner)
                : base("External App " + bundleId + " not found.", inner)
                { }
        }

        public void Launch(string bundleId)
        {
            Debug.Log(string.Format("Launch external app {0} in platform {1}", bundleId, Application.platform));
            throw new NotImplementedException("LaunchExternal(" + bundleId + ")");
        }
    }
}
