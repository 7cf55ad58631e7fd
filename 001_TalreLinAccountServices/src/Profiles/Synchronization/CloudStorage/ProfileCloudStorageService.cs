/*
 * Cloud storage facade for one profile that forwards each storage call to an authenticable backend
 * service and also acts as that service's authenticator. The constructor makes the backend read
 * this object's bearer token and gives the external authorization provider the injected
 * authenticator. RefreshToken fetches a token for the profile's Id from the provider and stores
 * it. Until a refresh succeeds, Token is null and CanAuthenticate is false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Models;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.UserBackend;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class ProfileCloudStorageService : ICloudStorageServiceWithRefreshableToken, global::Zenject.IInitializable, IAuthenticator
    {
        private readonly IAuthenticableCloudStorageService service;
        private readonly IExternalAuthorizationProviderService authProvider;
        private readonly IProfile profile;
        
        public ProfileCloudStorageService(IProfile profile, IAuthenticableCloudStorageService service, IAuthenticator authenticator, IExternalAuthorizationProviderService authProvider)
        {
            this.profile = profile;
            this.service = service;
            this.authProvider = authProvider;

            // The backend calls AuthenticateRequestHeaders on this object, so its requests carry
            // whatever token RefreshToken last stored.
            this.service.Authenticator = this;
            ((IAuthenticable)this.authProvider).Authenticator = authenticator;
        }

        public string Token { get; private set; }

        /// <summary>
        /// False before the first successful RefreshToken, and also when the provider returned an
        /// empty token.
        /// </summary>
        public bool CanAuthenticate => !string.IsNullOrEmpty(Token);
        
        public void AuthenticateRequestHeaders(Dictionary<string, string> headers)
        {
            // Uses Add, so the dictionary must not already contain an Authorization key. Before
            // any token has been fetched, this writes "Bearer " followed by nothing.
            headers.Add("Authorization", $"Bearer {Token}");
        }

        public void Initialize()
        {
            
        }

        public async UniTask RefreshToken(CancellationToken cancellationToken)
        {
            // If the provider fails, for example with NotFound from the stub for an unknown Id,
            // the exception propagates and Token keeps its previous value.
            var token = await authProvider.GetAuthorizationToken(profile.Id, cancellationToken);
            Token = token;
        }

        #region CloudStorageService

        /// <summary>
        /// Each storage operation passes its arguments unchanged to the backend service, whose
        /// requests are authenticated through this object.
        /// </summary>
        public UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Create(create, resourcePath, progress, cancellationToken);
        }

        public UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Read(resourcePath, progress, cancellationToken);
        }

        public UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Update(update, resourcePath, progress, cancellationToken);
        }

        public UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.GetMetadata(resourcePath, progress, cancellationToken);
        }

        public UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Delete(resourcePath, md5Hash, progress, cancellationToken);
        }
        
        public UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.GetMetadataList(progress, cancellationToken);
        }
        #endregion
    }
}
