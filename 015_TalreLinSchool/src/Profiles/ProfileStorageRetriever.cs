/*
 * Recovers profiles whose data files are in the product's storage folder but which the profile
 * manager does not know. Each top-level file whose name starts with profile_ gives a profile id.
 * That profile is synchronized with the cloud and then added to the manager. If the cloud answers
 * unauthorized, the local file is deleted instead. Files are handled one at a time, each waiting
 * for its synchronization before the next.
 */
using Cysharp.Threading.Tasks;
using TalreLin.School.Products;
using Ralvania.CloudStorage.Models;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TalreLin.School.Utilities;
using TalreLin.Net.Http;

namespace TalreLin.School.Profiles
{
    
    public class ProfileStorageRetriever
    {
        private ISyncProfileManager syncProfileManager;
        private IProfileManager profileManager;
        private IProductInfo productInfo;
        public ProfileStorageRetriever(ISyncProfileManager syncProfileManager, IProfileManager profileManager, IProductInfo productInfo)
        {
            this.syncProfileManager = syncProfileManager;
            this.profileManager = profileManager;
            this.productInfo = productInfo;
        }

        public async UniTask RetrieveLostProfiles(CancellationToken cancellationToken = default)
        {
            string storagePath = ProductFilesDataStorage.GetProductStorageFolderPath(productInfo);
            if(Directory.Exists(storagePath))
            {
                // Only top-level files are scanned, so files inside subfolders are ignored.
                var firstLevelFiles = new DirectoryInfo(storagePath).GetFiles().Where((f)=> {
                    return f.Name.StartsWith("profile_");
                });
            
                foreach (FileInfo file in firstLevelFiles)
                {

                    Profile profile = new Profile();
                    // Strips the prefix and extension to get the id; for example, profile_abc.json
                    // becomes abc. Replace removes every occurrence, so the same text anywhere
                    // else in the name is removed too.
                    profile.Id = file.Name.Replace("profile_", "").Replace(file.Extension, "");
                        if (!profileManager.Contains(profile))
                    {
                        // Synchronization doubles as the ownership check. Known profiles are
                        // skipped without any network call.
                        if(await AuthorizedProfile(profile,cancellationToken))
                        {
                            profileManager.Add(profile);
                        }
                        else
                        {
                            try
                            { 
                                // Only rejected profiles lose their file. A failed delete is
                                // reported and the scan continues with the next file.
                                File.Delete(file.FullName);
                            }
                            catch (Exception e)
                            {
                                BugFix.Report(string.Format("ProfileStorageRetriever could not delete {0} : {1}", file.Name, e));
                            }
                         }
                    }
                }
            }
        }
        /// <summary>
        /// The synchronization result is discarded, and only its exception matters. A cancellation
        /// exception is caught like any other failure and therefore counts as authorized.
        /// </summary>
        private async UniTask<bool> AuthorizedProfile (Profile profile, CancellationToken cancellationToken = default)
        {
            try
            {
                await syncProfileManager.Synchronize(profile, cancellationToken);
            }
            catch (Exception e)
            {
                CloudStorageExceptionBase inner = null;
                // Walks the exception chain looking for a cloud storage error. The loop checks
                // every exception in the chain, the innermost one included.
                while (e != null)
                {

                    if(e is CloudStorageExceptionBase)
                    {
                        inner = e as CloudStorageExceptionBase;
                        break;
                    }
                    e = e.InnerException;
                }

                // Only an unauthorized answer marks the profile as not the user's. Every other
                // failure counts as authorized. An error with no inner web request carries the code
                // itself.
                if(inner != null && (inner.WebRequestException?.ResponseCode == 401 || (inner as CloudStorageBackendException)?.StatusCode == HttpStatusCode.Unauthorized))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
