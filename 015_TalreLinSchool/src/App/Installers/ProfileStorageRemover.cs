/*
 * Deletes a profile's storage file, at the same path ProfileDataStorageInstaller writes to,
 * whenever the sync profile manager reports that profile as removed. Initialize subscribes the
 * handler and Dispose unsubscribes it, so it stays active only between those two calls.
 */
using TalreLin.AccountServices.Profiles.Storage;
using TalreLin.School.Products;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using System;
using System.IO;
using UnityEngine;
using Zenject;

namespace TalreLin.School.App.Installers
{
    /// <summary>
    /// Removes profile storage files each time a profile gets removed
    /// </summary>
    public class ProfileStorageRemover : IInitializable, IDisposable
    {
        private readonly ISyncProfileManager profileManagerAsync;
        private readonly IProductInfo productInfo;

        public ProfileStorageRemover(ISyncProfileManager profileManagerAsync, IProductInfo productInfo)
        {
            this.profileManagerAsync = profileManagerAsync;
            this.productInfo = productInfo;
        }

        public void Initialize()
        {
            profileManagerAsync.onRemoved += OnProfileRemoved;
        }

        private void OnProfileRemoved(IProfile profile)
        {
            string filePath = ProfileStorageUtility.ProfileStoragePath(profile, productInfo.Name);
            // A profile that never saved has no file, so there is nothing to delete.
            if (!File.Exists(filePath))
            {
                return;
            }

            // Only IOException is caught and logged, so a file that cannot be deleted is logged
            // instead of thrown. Other exceptions, such as UnauthorizedAccessException, still
            // propagate.
            try
            {
                File.Delete(filePath);
            }
            catch (IOException io)
            {
                Debug.LogException(io);
            }
        }

        public void Dispose()
        {
            profileManagerAsync.onRemoved -= OnProfileRemoved;
        }
    }
}
