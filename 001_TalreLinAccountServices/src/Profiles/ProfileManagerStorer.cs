/*
 * Exposes the base profile storer to Zenject. It passes the state source, observer and storage to
 * the base with null as the fourth argument, and runs the base setup when Zenject initializes.
 */
using System;
using Ralvania.Profiles.Storage;
using VALROVIA.Core;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Profiles
{
    public class ProfileManagerStorer : Ralvania.Profiles.Storage.ProfileManagerStorer, IInitializable
    {
        public ProfileManagerStorer(
            IStateable<ProfileManagerState> stateable,
            IObservable<ProfileManagerState> observable, 
            IFullDataStorage storage) : base(stateable, observable, storage, null)
        {
            
        }

        /// <summary>
        /// Implemented explicitly, so the setup runs only through Zenject's IInitializable call.
        /// </summary>
        void IInitializable.Initialize()
        {
            base.Initialize();
        }
    }
}
