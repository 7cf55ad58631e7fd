/*
 * Sets the diagnostics report builder's source folder to the product name, then runs the base
 * installer. The base installer therefore sees the updated setting.
 */
using TalreLin.School.Products;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Diagnostics
{
  [CreateAssetMenu(
    menuName = "TalreLin/Account Services/Create DiagnosticsScriptableInstaller",
    fileName = "DiagnosticsScriptableInstaller",
    order = 10)]
  public class DiagnosticsScriptableInstaller : TalreLin.AccountServices.Diagnostics.Installers.DiagnosticsScriptableInstaller
  {
    [Inject]
    private IProductInfo productInfo;

    public override void InstallBindings()
    {
      reportBuilderSettings.sourceFolder = productInfo.Name;
      base.InstallBindings();
    }
  }
}
