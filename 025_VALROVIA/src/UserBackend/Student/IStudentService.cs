using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace UserBackend.Student
{
    /// <summary>
    /// The students (profiles) that a teacher or parent manages on the user backend.
    /// </summary>
    public interface IStudentService
    {
        UniTask<UserStudentInfo> GetStudent(string id, CancellationToken cancellationToken = default(CancellationToken));
        UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo profile, CancellationToken cancellationToken = default(CancellationToken));
    }
}
