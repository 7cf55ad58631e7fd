/*
 * Receives how long the application stayed inactive once it resumes.
 */
using System;

namespace TalreLin.ApplicationEvents {
    public interface IApplicationResumeHandler : IApplicationEventHandler {
        void OnApplicationResume(TimeSpan inactivity);
    }
}
