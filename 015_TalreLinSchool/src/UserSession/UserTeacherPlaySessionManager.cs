using TalreLin.Transitions;

namespace TalreLin.School.UserSession
{
    /// <summary>
    /// The School's play session of a teacher (and of a parent): it starts and quits as the account services' one.
    /// </summary>
    public class UserTeacherPlaySessionManager : TalreLin.AccountServices.UserSession.UserTeacherPlaySessionManager
    {
        public UserTeacherPlaySessionManager(ITransitioner transitioner) : base(transitioner)
        {
        }
    }
}
