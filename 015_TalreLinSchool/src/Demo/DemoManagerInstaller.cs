/*
 * Binds one TreatmentsManager and sets DemoManager's product flag from the environment's hasDemo.
 * When the optional product-menu settings enable demo mode, it logs a warning and forces the user
 * to subscribed and not completed. It logs a second warning if the product has no demo, in which
 * case IsDemoMode stays false anyway.
 */
using TalreLin.School.Products;
using TalreLin.Commands;
using TalreLin.Analytics;
using TalreLin.Treatments;
using Zenject;
using UnityEngine;
using System;

namespace TalreLin.School.Demo
{
  public class DemoManagerInstaller : Installer<DemoManagerInstaller>
  {
    [Serializable]
    public class Settings
    {
      public bool isDemoMode;
      public bool useCustomAccountID;
      public string customAccountID;
    }

    [InjectOptional]
    private Settings settings;
    [Inject]
    private IProductInfo productInfo;
    [Inject]
    private DemoManager demoManager;
    [Inject]
    private ProductEnvironmentSettings productEnvironmentSettings;


    public override void InstallBindings()
    {
      Container.Bind<TreatmentsManager>().AsSingle();
      demoManager.ProductHasDemo = productEnvironmentSettings.hasDemo;
      if (settings != null && settings.isDemoMode)
      {
        Debug.LogWarning("Demo Mode activated from injection (Product Menu)");
        if (!demoManager.ProductHasDemo)
        {
          Debug.LogWarning("Demo Mode is disabled for Current Product " + productInfo.Name);
        }
        // Inside this branch isDemoMode is true, so these lines set subscribed true and completed
        // false.
        demoManager.UserHasSubscribedDemo = settings.isDemoMode;
        demoManager.UserHasCompletedDemo = !settings.isDemoMode;
      }
    }
  }
}
