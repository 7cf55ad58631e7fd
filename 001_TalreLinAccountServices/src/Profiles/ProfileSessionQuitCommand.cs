/*
 * A ScriptableObject command that ends a profile session by loading a scene picked from the user
 * type, so Zenject must inject the user type manager before Execute runs.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login;
using TalreLin.Commands;
using TalreLin.AccountServices.Login.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.AccountServices.Profiles
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Profiles/" + "Create " + nameof(ProfileSessionQuitCommand), fileName = nameof(ProfileSessionQuitCommand))]
    public class ProfileSessionQuitCommand : CommandScriptableObject
    {
        [Inject] private readonly IUserTypeManager userTypeManager;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default)
        {
            // Teachers go to "MainMenu" and every other user type goes to "ScLoginAccess"; the
            // await finishes once the scene load completes.
            await SceneManager.LoadSceneAsync(userTypeManager.UserType == UserType.Teacher ? "MainMenu": "ScLoginAccess");
        }
    }
}
