/*
 * Gives one shared authenticator to every injected authenticable object when the container
 * initializes, and clears that reference again on dispose. The constructor copies the sequence
 * into a list, so Initialize and Dispose walk the same fixed set of objects.
 */
using System;
using System.Collections.Generic;
using Zenject;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Backend
{
    public class AuthenticatorBinder : IInitializable, IDisposable
    {
        private readonly IAuthenticator authenticator;
        private readonly List<IAuthenticable> authenticables;

        public AuthenticatorBinder(
            IAuthenticator authenticator,
            IEnumerable<IAuthenticable> authenticables
        )
        {
            this.authenticator = authenticator;
            this.authenticables = new List<IAuthenticable>(authenticables);
        }

        public void Initialize()
        {
            foreach (IAuthenticable authenticable in authenticables)
            {
                authenticable.Authenticator = authenticator;
            }
        }

        public void Dispose()
        {
            foreach (IAuthenticable authenticable in authenticables)
            {
                // Setting null undoes Initialize for exactly the objects captured at construction;
                // objects created later are never touched here.
                authenticable.Authenticator = null;
            }
        }
    }
}
