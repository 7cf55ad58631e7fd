/*
 * A view that is given the profile data it should show.
 */
using VALROVIA.Core;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    public interface IProfileView : IView
    {
        ProfileViewData Profile { get; set; }
    }
}
