/*
 * Ties a profile to its play session, with setup, asynchronous start, reload, quit and teardown
 * steps.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
	public interface IProfileSession
	{
		IProfile Profile { get; }
		IProfilePlaySession PlaySession { get; }

		UniTask<IProfilePlaySession> Start();
		UniTask<IProfilePlaySession> Reload();
		UniTask<IProfilePlaySession> Quit();
		UniTask<IProfilePlaySession> TearDown();
		void Setup();
	}
}
