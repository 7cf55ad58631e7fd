/*
 * Holds the single ProgressionStatus for the current profile and forwards progress queries and
 * changes to it. It loads the status from the injected "Profile" storage under the "Progression"
 * key when Zenject initializes it, and writes it back only when Save is called.
 */
using TalreLin.AccountServices.Utilities;
using TalreLin.School.Core.Curriculum;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.Core.Progression
{
    public class ProgressionStatusManager : IInitializable
    {
        public const string storageKey = "Progression";

        [Inject(Id = "Profile")] IFullDataStorage dataStorage;

        public ProgressionStatus Status { get; private set; }

        void Awake()
        {
            Status = new ProgressionStatus();
        }

        public Activities.ActivityProgression GetProgression(string id)
        {
            return Status.GetProgression<Activities.ActivityProgression>(id);
        }

        public Activities.ActivityProgression GetProgression(Curriculum.IActivityInfo activity)
        {
            // Activities are looked up by FullyQualifiedName, so this finds only records whose
            // name equals that string.
            return Status.GetProgression<Activities.ActivityProgression>(activity.FullyQualifiedName());
        }

        public void SetProgression(Activities.ActivityProgression progression)
        {
            Status.SetProgression(progression);
        }

        public void RemoveProgression(string id)
        {
            Status.RemoveProgression(id);
        }

        public void Initialize()
        {
            Load();
        }

        public void Save()
        {
            dataStorage.Set(storageKey, Status);
        }

        public void Load()
        {
            // If the key is missing, a fresh empty status is used.
            Status = dataStorage.HasKey(storageKey) ? dataStorage.GetSafe<ProgressionStatus>(storageKey) : new ProgressionStatus();

            // Reading the property forces the deferred dictionary rebuild immediately after
            // loading.
            _ = Status.ProgressionMap;
        }

        public bool HasProgression(string id)
        {
            return Status.HasProgression(id);
        }

        public void Reset()
        {
            // This clears progress in memory only. Storage keeps the old data until Save is
            // called.
            Status = new ProgressionStatus();
        }
    }

    public class ProgressionStatusManagerInstaller : Installer<ProgressionStatusManagerInstaller>
    {
        public override void InstallBindings()
        {
            // Binding the interfaces as well registers IInitializable, which makes Zenject call
            // Initialize and so Load.
            Container.BindInterfacesAndSelfTo<ProgressionStatusManager>().AsSingle();
        }
    }
}
