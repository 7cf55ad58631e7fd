#region Using Directives

using System.Text;
using System.Threading;

using Cysharp.Threading.Tasks;

using Newtonsoft.Json;

using UnityEngine.Networking;

using UserBackend.Student;

using VALROVIA.Persistence;

#endregion

namespace VALROVIA.Backend.UserBackend.Stubs {
    /// <summary>
    /// The signed-in student, and the students (profiles) that a teacher reads and renames.
    /// </summary>
    public class UserStudentService : UserService<UserStudentInfo>, IStudentService {
        public UserStudentService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) { }

        /// <summary>
        /// Authentication readiness is asserted before any request is built. The id goes into the
        /// path as given.
        /// </summary>
        public async UniTask<UserStudentInfo> GetStudent(string id, CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var request = BuildRequest(BuildEndpoint("api", "v2", "profiles", id));
            // Without a buffer download handler, downloadHandler.text has nothing to read after
            // the send.
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            return Deserialize<UserStudentInfo>(request.downloadHandler.text);
        }

        /// <summary>
        /// Sends only the id and user name. The result is the profile as the backend returns it,
        /// not the object passed in.
        /// </summary>
        public async UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo profile, CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var request = BuildRequest(BuildEndpoint("api", "v2", "profiles", profile.Id), UnityWebRequest.kHttpVerbPUT);
            request.downloadHandler = new DownloadHandlerBuffer();
            // An anonymous object is used because UserInfo's properties are [JsonIgnore]. Its
            // member names set the JSON keys "id" and "username".
            var body = JsonConvert.SerializeObject(new { id = profile.Id, username = profile.UserName });
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/json" };
            await SendRequest(request, cancellationToken);
            return Deserialize<UserStudentInfo>(request.downloadHandler.text);
        }
    }
}
