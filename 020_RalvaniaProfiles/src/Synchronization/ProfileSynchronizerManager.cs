/*
 * Keeps one synchronizer per profile: Create refuses a profile the inherited map already holds,
 * otherwise asks the injected factory for one and stores it under that profile.
 */
using System;
using JetBrains.Annotations;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizerManager : SynchronizerManager<IProfile>
    {
        private readonly IFactory<IProfile, ISynchronizer<IProfile>> factory;

        public ProfileSynchronizerManager([NotNull] IFactory<IProfile, ISynchronizer<IProfile>> factory)
        {
            this.factory = factory;
        }

        public override ISynchronizer<IProfile> Create(IProfile entity)
        {
            if (this.Contains(entity)) throw new ProfileException(entity, "{0} synchronizer already created");
            // The assignment's value is returned, so the caller gets exactly the synchronizer now
            // held in the map.
            return map[entity] = factory.Create(entity);
        }
    }
}
