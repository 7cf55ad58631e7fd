/*
 * Fetches the list of claims from the backend and models one claim as an id, a name and a type.
 * ClaimInfo keeps its data in Unity-serialized private fields behind properties, and compares and
 * hashes by all three fields. ClaimService asserts authentication, sends an authorized GET to
 * api/v2/claims and deserializes the body into an array with the injected serializer.
 */
#region Using Directives

using System;
using System.Threading;

using Newtonsoft.Json;

using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;

#endregion

namespace VALROVIA.Backend.UserBackend {
    [Serializable]
    public class ClaimInfo : IEquatable<ClaimInfo> {
        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string type;

        /// <summary>
        /// The properties are excluded from Newtonsoft output so they are not written as separate
        /// members.
        /// </summary>
        [JsonIgnore]
        public string Id {
            get => id;
            set => id = (value);
        }

        [JsonIgnore]
        public string Name {
            get => name;
            set => name = (value);
        }

        [JsonIgnore] 
        public string Type {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Null is never equal; otherwise all three fields must match, compared as strings by
        /// ordinal value.
        /// </summary>
        public bool Equals(ClaimInfo other) {
            if (other == null) 
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return id == other.id && name == other.name && type == other.type;
        }

        public override bool Equals(object obj) {
            var other = obj as ClaimInfo;
            // Any object that is not a ClaimInfo, including null, compares unequal.
            return other != null && (ReferenceEquals(this, obj) || Equals(other));
        }

        public override int GetHashCode() {
            unchecked {
                // Uses the same three fields as Equals, so equal claims hash alike.
                var hashCode = (id != null ? id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (name != null ? name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (type != null ? type.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    public interface IClaimService {
        UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default(CancellationToken));
    }
    
    public class ClaimService : BackendService, IClaimService, Authenticator.IAuthenticable {
        public ClaimService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) {}

        public async UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var endPoint = BuildEndpoint("api", "v2", "claims");
            var request = BuildRequest(endPoint);
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            // An error status never reaches this line, since SendRequest throws for it.
            return Deserialize<ClaimInfo[]>(request.downloadHandler.text);
        }
    }
    
    
}
