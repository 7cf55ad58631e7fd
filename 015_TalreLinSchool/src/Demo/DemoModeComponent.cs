/*
 * Mode components whose activity follows DemoManager. The base component is active in demo mode.
 * The subscription variant is active whenever the product has a demo and the user subscribed, even
 * after completion. Both refresh on each demo-mode event.
 */
using TalreLin.AccountServices.ModeComponents;
using Zenject;

namespace TalreLin.School.Demo
{
  public class DemoModeComponent : ModeComponent
  {
    [Inject]
    protected DemoManager demoManager;

    protected override bool ShouldBeActive()
    {
      return demoManager.IsDemoMode;
    }
       
    protected override void Start()
    {
      base.Start();
      demoManager.OnDemoModeChanged += OnDemoModeChanged;
    }

    private void OnDestroy()
    {
      demoManager.OnDemoModeChanged -= OnDemoModeChanged;
    }

    private void OnDemoModeChanged(bool _value)
    {
      Refresh();
    }
  }
  public class DemoModeSubscriptionComponent : DemoModeComponent
  {
    protected override bool ShouldBeActive()
    {
      return demoManager.ProductHasDemo && demoManager.UserHasSubscribedDemo;
    }
  }
}
