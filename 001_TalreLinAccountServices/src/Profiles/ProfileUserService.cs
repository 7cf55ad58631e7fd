/*
 * Profile service that forwards profile updates to the student backend and supports no other
 * operation. Update sends the profile's id and nickname as student info and returns the same
 * profile instance once the backend call completes.
 */
using Cysharp.Threading.Tasks;
using UserBackend.Student;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using System;
using System.Collections.Generic;
using System.Threading;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Profiles
{
    public class ProfileUserService : IProfileService
    {
        private readonly IStudentService studentService;

        public ProfileUserService(IStudentService studentService)
        {
            this.studentService = studentService;
        }

        public UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default)
        {
            // Create, Delete and GetProfiles throw at call time, before any UniTask is returned.
            throw new NotSupportedException();
        }

        public UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public async UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default)
        {
            await studentService.UpdateStudent(new UserStudentInfo(profile.Id, profile.Nickname), cancellationToken);
            return profile;
        }
        
        public UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default)
        {
            // Unlike the others, Get returns a faulted UniTask, so the NotSupportedException
            // appears only when the result is awaited.
            return UniTask.FromException<IProfile>(new NotSupportedException());
        }

        public UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }
    }
}
