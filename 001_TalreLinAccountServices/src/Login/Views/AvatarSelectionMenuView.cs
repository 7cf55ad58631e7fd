using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Avatar screen of the login flow, around a profile editor.
    /// </summary>
    public class AvatarSelectionMenuView : View
    {
        [SerializeField] private ProfileEditorView profileEditorView;

        public ProfileEditorView ProfileEditorView => profileEditorView;

        /// <summary>
        /// Shows the editor again for the profile set on it.
        /// </summary>
        public void Refresh()
        {
            profileEditorView.SetVisible(true);
        }
    }
}
