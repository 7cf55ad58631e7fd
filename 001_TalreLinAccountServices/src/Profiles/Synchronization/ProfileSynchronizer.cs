/*
 * Combines every registered per-profile synchronizer for one profile into a single composite that
 * shares the given triggers.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public class ProfileSynchronizer : CompositeSynchronizer<IProfile>
    {
        /// <summary>
        /// Each factory is called once here; ToArray materializes the children, so later
        /// enumeration doesn't create new instances.
        /// </summary>
        public ProfileSynchronizer(IProfile entity,
                                   IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> synchronizers,
                                   IEnumerable<ISynchronizationTrigger> triggers)
        : base(entity, synchronizers.Select(factory => factory.Create(entity)).ToArray(), triggers)
        {
        }
    }
}
