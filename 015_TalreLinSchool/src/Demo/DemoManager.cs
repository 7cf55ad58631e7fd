/*
 * Holds three demo flags (product has demo, user subscribed, user completed) and derives demo mode
 * from them. Demo mode is on only when the product has a demo and the user subscribed but has not
 * completed. Every setter raises OnDemoModeChanged with the recomputed mode, even when the value
 * did not change. Static queries ask the treatments manager whether the register or end treatment
 * for the app's major version was received, either as observables or as cancellable UniTasks.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TalreLin.Treatments;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Demo
{
  public delegate void DemoModeEvent(bool isDemoMode);

  public class DemoManager
  {
    /// <summary>
    /// Page options read by ScDemo to swap panels. The two show flags default to true, and the
    /// website-links panel defaults to false.
    /// </summary>
    [Serializable]
    public class Settings
    {
      public bool showPanelFinalWithWebSiteLinks;
      public bool showGamesAndNoomBook = true;
      public bool showAssesInMethod = true;
    }

    private bool productHasDemo;
    private bool userHasSubscribedDemo;
    private bool userHasCompletedDemo;

    public event DemoModeEvent OnDemoModeChanged;

    public bool ProductHasDemo
    {
      set
      {
        productHasDemo = value;
        OnChangeDemoMode();
      }
      get
      {
        return productHasDemo;
      }
    }

    public bool UserHasSubscribedDemo
    {
      set
      {
        userHasSubscribedDemo = value;
        OnChangeDemoMode();
      }
      get
      {
        return userHasSubscribedDemo;
      }
    }

    public bool UserHasCompletedDemo
    {
      set
      {
        userHasCompletedDemo = value;
        OnChangeDemoMode();
      }
      get
      {
        return userHasCompletedDemo;
      }
    }

    public bool UserShouldPlayDemo
    {
      get
      {
        // Example: subscribed true and completed false gives true. Once completed is set true,
        // this is false whatever the subscription.
        return userHasSubscribedDemo && !userHasCompletedDemo;
      }
    }

    public bool IsDemoMode
    {
      get
      {
        return ProductHasDemo && UserShouldPlayDemo;
      }
    }

    public static IObservable<bool> HasSubscribedDemoQuery(TreatmentsManager treatmentsManager)
    {
      // The key embeds the major version, so a registration made under another major version is
      // looked up under a different key.
      return treatmentsManager.HasReceivedTreatment(string.Format("Teachers.Demo{0}.Register", AppInfoUtility.GetVersionMajor()));
    }

    public static IObservable<bool> HasCompletedDemoQuery(TreatmentsManager treatmentsManager)
    {
      return treatmentsManager.HasReceivedTreatment(string.Format("DBSchool.Demo{0}.End", AppInfoUtility.GetVersionMajor()));
    }

    public async static UniTask<bool> HasSubscribedDemoQueryAsync(TreatmentsManager treatmentsManager, System.Threading.CancellationToken cancellationToken)
    {
      return await treatmentsManager.HasReceivedTreatment(string.Format("Teachers.Demo{0}.Register", AppInfoUtility.GetVersionMajor())).ToUniTask(cancellationToken: cancellationToken);
    }

    public async static UniTask<bool> HasCompletedDemoQueryAsync(TreatmentsManager treatmentsManager, System.Threading.CancellationToken cancellationToken)
    {
      return await treatmentsManager.HasReceivedTreatment(string.Format("DBSchool.Demo{0}.End", AppInfoUtility.GetVersionMajor())).ToUniTask(cancellationToken:cancellationToken);
    }

    private void OnChangeDemoMode()
    {
      // The null check is needed because setters can run before any handler subscribes, for
      // example from installers.
      if (OnDemoModeChanged != null)
        OnDemoModeChanged.Invoke(IsDemoMode);
    }
  }
}
