/*
 * Helpers that find a session by profile equality and drive its lifecycle. Lookups scan Sessions
 * in order, and GetOrCreate falls back to the manager's Create, so Reload and Quit create a
 * session on first use.
 */
using System.Linq;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
	public static class IProfileSessionManagerExtensions
	{
		public static IProfileSession GetCurrent(this IProfileSessionManager manager)
		{
			// Returns null when no play session is running; if several are running, the first in
			// enumeration order is returned.
			return manager.Sessions.FirstOrDefault(s => s.IsPlaying());
		}

		public static bool TryGet(this IProfileSessionManager manager, IProfile profile, out IProfileSession profileSession)
		{
			profileSession = manager.Sessions.FirstOrDefault(session => session.Profile.Equals(profile));
			return profileSession != default;
		}

		public static IProfileSession GetOrCreate(this IProfileSessionManager manager, IProfile profile)
		{
			return manager.TryGet(profile, out var profileSession) ? profileSession : manager.Create(profile);
		}

		public static bool IsPlaying(this IProfileSessionManager manager, IProfile profile)
		{
			return manager.TryGet(profile, out var profileSession) && profileSession.IsPlaying();
		}

		public static async UniTask<IProfilePlaySession> Start(this IProfileSessionManager manager, IProfile profile)
		{
			foreach (var s in manager.Sessions)
			{
				// Each teardown is awaited before the next begins, and the requested profile's own
				// session is torn down too before it is started again.
				await s.TearDown();
			}

			return await manager.GetOrCreate(profile).Start();
		}

		public static UniTask<IProfilePlaySession> Reload(this IProfileSessionManager manager, IProfile profile)
		{
			return manager.GetOrCreate(profile).Reload();
		}

		public static UniTask<IProfilePlaySession> Quit(this IProfileSessionManager manager, IProfile profile)
		{
			return manager.GetOrCreate(profile).Quit();
		}
	}
}
