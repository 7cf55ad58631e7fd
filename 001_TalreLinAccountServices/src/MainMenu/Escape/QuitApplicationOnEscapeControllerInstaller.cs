/*
 * A Zenject installer asset that binds the escape controller to all of its interfaces as one
 * instance. This lets Zenject tick it through ITickable.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.MainMenu.Escape
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create QuitApplicationOnEscapeControllerInstaller",
        fileName = "QuitApplicationOnEscapeControllerInstaller")]
    public class QuitApplicationOnEscapeControllerInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<QuitApplicationOnEscapeController>().AsSingle();
        }
    }
}
