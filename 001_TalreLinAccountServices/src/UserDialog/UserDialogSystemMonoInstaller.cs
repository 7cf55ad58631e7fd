/*
 * Runs UserDialogSystemInstaller with the manager assigned in the inspector, installing into this
 * context's container.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
  public class
    UserDialogSystemMonoInstaller : MonoInstaller
  {
    [SerializeField] private UserDialogManager userDialogManager;

    public override void
      InstallBindings()
    {
      UserDialogSystemInstaller.Install(this.Container, this.userDialogManager);
    }
  }
}
