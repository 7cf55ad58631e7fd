/*
 * Receives the current profile and scene context by field injection; Initialize performs no work.
 */
using Zenject;

namespace TalreLin.School.Profiles
{
    public class ProfileContext : IInitializable
    {
        [Inject] private readonly Ralvania.Profiles.IProfile profile;
        [Inject] private readonly SceneContext context;

        public void Initialize()
        {

        }
    }
}
