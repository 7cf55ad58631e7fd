/*
 * Session manager that builds plain Session objects. Each Session takes a number from a static
 * counter shared by all stub sessions, used only in ToString. Start and Reload both replace the
 * play session with a new running one without ending the old one. Quit ends and clears it,
 * returning the ended play session or null.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
	public class ProfileSessionManagerStub : ProfileSessionManager
	{
		public ProfileSessionManagerStub(IProfileManager profileManager) : base(profileManager)
		{
		}

		protected override IProfileSession CreateProfileContext(IProfile profile)
		{
			return new Session(profile);
		}

		public class Session : ProfileSession
		{
			private static int nextId;
			private readonly int id;

			public override string ToString()
			{
				return $"Session({id}, {Profile}";
			}

			public Session(IProfile profile) : base(profile)
			{
				id = nextId++;
			}

			public override UniTask<IProfilePlaySession> Start()
			{
				IProfilePlaySession playSession = PlaySession = new ProfilePlaySession(Profile);
				return UniTask.FromResult(playSession);
			}

			public override UniTask<IProfilePlaySession> Reload()
			{
				IProfilePlaySession playSession = PlaySession = new ProfilePlaySession(Profile);
				return UniTask.FromResult(playSession);
			}

			public override UniTask<IProfilePlaySession> Quit()
			{
				var session = PlaySession;
				PlaySession?.End();
				PlaySession = default;
				return UniTask.FromResult(session);
			}
		}
	}
}
