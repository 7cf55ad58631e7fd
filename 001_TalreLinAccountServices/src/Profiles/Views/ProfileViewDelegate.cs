/*
 * Delegate type for callbacks that receive a single profile view.
 */
namespace TalreLin.AccountServices.Profiles.Views
{
    public delegate void ProfileViewDelegate(IProfileView view);
}
