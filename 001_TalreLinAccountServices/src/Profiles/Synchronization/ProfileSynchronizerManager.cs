/*
 * Creates and tracks one synchronizer per profile. Online profiles get a real synchronizer and
 * other profiles get a stub.
 */
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public class ProfileSynchronizerManager : SynchronizerManager<IProfile>
    {
        private readonly IFactory<IProfile, ISynchronizer<IProfile>> factory;
        private readonly ProfileSynchronizerFactoryStub factoryStub = new ProfileSynchronizerFactoryStub();

        public ProfileSynchronizerManager(IFactory<IProfile, ISynchronizer<IProfile>> factory)
        {
            this.factory = factory;
        }



        public override ISynchronizer<IProfile> Create(IProfile entity)
        {
            // A second Create for the same profile throws instead of replacing the existing
            // synchronizer.
            if (this.Contains(entity))
            {
                throw new ProfileException(entity, "{0} synchronizer already created");
            }

            // The result goes into the map before initialization, so the profile counts as
            // contained even if Initialize throws.
            var synchronizer = map[entity] = entity.IsOnline() ? factory.Create(entity) : factoryStub.Create(entity);

            if (synchronizer is Ralvania.Synchronization.IInitializable initializable)
            {
                initializable.Initialize();
            }

            return synchronizer;
        }
    }
}
