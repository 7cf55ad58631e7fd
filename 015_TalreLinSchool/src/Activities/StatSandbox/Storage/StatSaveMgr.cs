/*
 * Holds the stat sandbox state, a list of snapshots made of slots that pair a StatLabel with an
 * integer count, and persists it as one value under StorageKey in the injected profile storage.
 * Slot reads and edits act on the current snapshot. The count properties fall back to 0 when there
 * is none, but the slot methods dereference it directly. Load replaces the state only when the key
 * exists. Deleting a snapshot saves at once, and other edits reach storage when Save runs,
 * including from OnDestroy.
 */
using System.Linq;
using UnityEngine;
using TalreLin.AccountServices.Utilities;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    public class StatSaveMgr : MonoBehaviour
    {
        [SerializeField] private StatState state = new StatState();
        [SerializeField] private int vignetteSize = 50;
        /// <summary>
        /// Upper bound that IncrementSlot holds each slot's count to.
        /// </summary>
        private const int hardLimitMax = 3000;
        public const string StorageKey = "Stat_Snapshots";

        //---------------------------------------------------
        [Inject(Id = "Profile")]
        private readonly VALROVIA.Persistence.IFullDataStorage dataStorage;

        public int CurrentSnapshotSlotCount => state.Current?.Slots.Count() ?? 0;
        public int SnapshotCount => state.Snapshots.Count();
        public bool IsSumNull => Sum == 0;
        public int Sum => state.Current?.Sum ?? 0;
        public int MaxData => state.Current?.Max ?? 0;
        public StatState State => state;

        //---------------------------------------------------
        public StatLabel GetLabel(int slotIndex)
        {
            // Checks the index against the current snapshot, which must exist.
            if (slotIndex < 0 || slotIndex >= state.Current.Slots.Count())
                throw new System.ArgumentOutOfRangeException(nameof(slotIndex));

            return state.Current.Slots.ElementAt(slotIndex).label;
        }
        //---------------------------------------------------
        public int GetData(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= state.Current.Slots.Count())
                throw new System.ArgumentOutOfRangeException(nameof(slotIndex));

            return state.Current.Slots.ElementAt(slotIndex).data;
        }

        //---------------------------------------------------
        public StatSnapshot GetSnapshot(int idx)
        {
            if (idx < 0 || idx >= state.Snapshots.Count())
                throw new System.ArgumentOutOfRangeException(nameof(idx));

            return state.Snapshots.ElementAt(idx);
        }

        //---------------------------------------------------
        public void AddSlot(StatLabel label, int data = 0)
        {
            state.Current.AddSlot(new StatSlot
            {
                label = label,
                data = data
            });
        }

        //---------------------------------------------------
        public void RenumberColors()
        {
            // Color indices follow slot order: after removing the middle one of three slots, the
            // remaining two get 0 and 1.
            int currentIndex = 0;
            foreach (var slot in state.Current.Slots)
            {
                slot.label.idxColor = currentIndex++;
            }
        }

        //---------------------------------------------------
        public void RemoveSlotAt(int slotIndex)
        {
            state.Current.RemoveSlotAt(slotIndex);
        }

        //---------------------------------------------------
        public void IncrementSlot(int slotIndex, int num)
        {
            // There is no range check here; ElementAt throws for a bad index.
            var slot = state.Current.Slots.ElementAt(slotIndex);
            int value = slot.data;
            // Clamped to the limit: at 2990, adding 20 adds only 10, and a slot already at 3000 is
            // left alone.
            if (value >= hardLimitMax) return;
            if (value + num > hardLimitMax)
            {
                num = hardLimitMax - value;
            }
            slot.data += num;
        }

        //---------------------------------------------------
        public void DecrementSlot(int slotIndex, int num)
        {
            var slot = state.Current.Slots.ElementAt(slotIndex);
            int value = slot.data;
            // Clamped at zero: at 3, removing 5 leaves 0.
            if (value <= 0) return;
            if (value - num < 0)
            {
                num = value;
            }
            slot.data -= num;
        }

        //---------------------------------------------------
        public float GetPercentOf(int labelIdx)
        {
            int sum = state.Current?.Sum ?? 0;
            if (sum == 0) return 0;
            // Returns a fraction, not a percent: 5 out of a sum of 20 gives 0.25.
            return state.Current.Slots.ElementAt(labelIdx).data / (float) sum;
        }

        //---------------------------------------------------
        public void AddSnapshot(int idxSaveSlot)
        {
            state.AddSnapshot();
            // The new snapshot is appended, so selecting the last index makes it current.
            state.SetCurrentSnapshotIndex(state.Snapshots.Count() - 1);
        }

        //---------------------------------------------------
        public void Load()
        {
            if (dataStorage.HasKey(StorageKey))
            {
                // Without a stored key, the existing state is kept.
                state = dataStorage.GetSafe<StatState>(StorageKey);
            }
        }

        //---------------------------------------------------
        public void SetCurrentSnapshot(int currentSnapshotIndex)
        {
            state.SetCurrentSnapshotIndex(currentSnapshotIndex);
        }

        //---------------------------------------------------
        public void Save()
        {
            dataStorage.Set(StorageKey, state);
        }

        //---------------------------------------------------
        public void DeleteSave(int idxToDelete)
        {
            if (idxToDelete < 0 || idxToDelete >= state.Snapshots.Count())
                throw new System.ArgumentOutOfRangeException(nameof(idxToDelete));

            state.RemoveSnapshotAt(idxToDelete);
            // Deleting is persisted at once, while the other edits are stored on leaving.
            Save();
        }

        //---------------------------------------------------
        private void OnDestroy()
        {
            // Writes unsaved edits when the component is destroyed.
            Save();
        }
    }
}
