/*
 * Builds, for each profile, a composite synchronizer combining one child from every configured
 * factory with triggers from the trigger factory. The same factories and trigger factory serve
 * every profile, while each call to Create asks them for new children and triggers.
 */
using System.Linq;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        readonly System.Collections.Generic.IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> synchronizerFactories;
        readonly IFactory<System.Collections.Generic.IEnumerable<ISynchronizationTrigger>> triggerFactory;

        public ProfileSynchronizerFactory(System.Collections.Generic.IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> synchronizerFactories,
            IFactory<System.Collections.Generic.IEnumerable<ISynchronizationTrigger>> triggerFactory)
        {
            this.synchronizerFactories = synchronizerFactories;
            this.triggerFactory = triggerFactory;
        }

        /// <summary>
        /// Select is deferred, so the child factories run when the composite enumerates the
        /// sequence, not on this line.
        /// </summary>
        public ISynchronizer<IProfile> Create(IProfile profile) =>
            new CompositeSynchronizer<IProfile>(profile, 
                synchronizerFactories.Select(factory => factory.Create(profile)), 
                triggerFactory.Create());
    }
}
