/*
 * Base session holding its profile. Setup makes a fresh play session that is already running, and
 * TearDown returns the current play session and clears the property without calling End on it.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
	public abstract class ProfileSession : IProfileSession
	{
		protected ProfileSession(IProfile profile)
		{
			Profile = profile;
		}

		public IProfile Profile { get; }

		public virtual void Setup()
		{
			PlaySession = new ProfilePlaySession(Profile);
		}

		public IProfilePlaySession
			PlaySession { get; protected set; }

		public virtual UniTask<IProfilePlaySession> TearDown()
		{
			var session = PlaySession;
			PlaySession = default;
			return UniTask.FromResult(session);
		}

		public abstract UniTask<IProfilePlaySession> Start();
		public abstract UniTask<IProfilePlaySession> Reload();
		public abstract UniTask<IProfilePlaySession> Quit();
	}
}
