/*
 * A Zenject installer that takes a UserDialogManager, binds it as IUserDialogManager and injects
 * each provider found under it, so providers already in the hierarchy receive the manager and
 * instantiator. Uninstall removes that binding when it is present.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
  public class
    UserDialogSystemInstaller: Installer<UserDialogManager, UserDialogSystemInstaller>
  {
    private readonly UserDialogManager manager;

    public
      UserDialogSystemInstaller(UserDialogManager manager)
    {
      this.manager = manager;
    }

    public override void
      InstallBindings()
    {
      this.Container.Bind<IUserDialogManager>().FromInstance(this.manager);

      foreach (IUserDialogProvider provider in this.manager.GetComponentsInChildren<IUserDialogProvider>())
        this.Container.Inject(provider);
    }

    public static void
      Uninstall(DiContainer container)
    {
      if (container.HasBinding<IUserDialogManager>())
        container.Unbind<IUserDialogManager>();
    }
  }
}
