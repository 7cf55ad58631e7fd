/*
 * Callback signature receiving a ProfileManagerState snapshot.
 */
namespace Ralvania.Profiles.Storage
{
	public delegate void ProfileManagerStateHandler(ProfileManagerState state);
}
