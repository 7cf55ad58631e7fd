/*
 * Scriptable installer, creatable from the asset menu, that only sets the generic
 * ProfileStateManagerScriptableInstaller to ProfileStateManager; all its behaviour comes from that
 * base.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.School.Profiles;
using UnityEngine;

namespace TalreLin.School.App.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/School/Create ProfileStateManagerInstaller",
        fileName = "ProfileStateManagerInstaller",
        order = 1)]
    public class ProfileStateManagerInstaller : ProfileStateManagerScriptableInstaller<ProfileStateManager>
    {
    }
}
