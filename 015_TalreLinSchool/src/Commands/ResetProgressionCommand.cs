/*
 * Wipes a profile's progression, writes the empty state to storage, then reloads the session.
 * Execute resets the status but raises its version by one. It then resets and saves progression,
 * and clears both sticker managers before saving each. Last, it marks the profile dirty in
 * storage, persists, and awaits the profile reload.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Storage;
using TalreLin.School.Core.Progression;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using Ralvania.Profiles.Session;
using UnityEngine;

namespace TalreLin.School.Commands
{
    public class ResetProgressionCommand : IResetProgressionCommand
    {
        private readonly IProfileSession profileSession;
        private readonly StatusManager status;
        private readonly ProgressionStatusManager progressionStatusSystem;
        private readonly StickerInstanceManager stickerInstanceManager;
        private readonly StickerPackManager stickerPackManager;
        private readonly DataStorageManager dataStorageManager;

        public ResetProgressionCommand(
            IProfileSession profileSession,
            StatusManager status,
            ProgressionStatusManager progressionStatusSystem,
            StickerInstanceManager stickerInstanceManager,
            StickerPackManager stickerPackManager,
            DataStorageManager dataStorageManager
        )
        {
            this.profileSession = profileSession;
            this.status = status;
            this.progressionStatusSystem = progressionStatusSystem;
            this.stickerInstanceManager = stickerInstanceManager;
            this.stickerPackManager = stickerPackManager;
            this.dataStorageManager = dataStorageManager;
        }

        public async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            Debug.Log($"===> Reset progression for profile {profileSession.Profile}");

            // The version is read before Reset so the counter carries over the reset, e.g. a
            // status at version 3 ends at version 4, not at whatever Reset leaves.
            int version = status.Status.version;
            
            status.Reset();
            status.Status.version = version + 1;
            
            progressionStatusSystem.Reset();
            progressionStatusSystem.Save();
            
            stickerInstanceManager.ClearState();
            stickerPackManager.ClearState();
            
            stickerInstanceManager.SaveState("Stickers/Instances");
            stickerPackManager.SaveState();

            // The profile is flagged dirty before PersistChanges, so the write that follows has
            // this profile's changes to persist.
            dataStorageManager.SetDirty(profileSession.Profile.Id, true);
            dataStorageManager.PersistChanges();

            // Reload runs only after every save and the persist above, so it works from the state
            // just written.
            await profileSession.Reload();
        }
    }
}
