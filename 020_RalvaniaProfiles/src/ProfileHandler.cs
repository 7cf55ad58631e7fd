/*
 * Callback signature for profile events, given the affected profile.
 */
namespace Ralvania.Profiles
{
	public delegate void ProfileHandler(IProfile profile);
}
