/*
 * A session counts as playing only when it has a running play session.
 */
namespace Ralvania.Profiles.Session
{
	public static class IProfileSessionExtensions
	{
		public static bool IsPlaying(this IProfileSession session)
		{
			return session.PlaySession != default && session.PlaySession.IsPlaying;
		}
	}
}
