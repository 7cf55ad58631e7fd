/*
 * Keeps DemoManager's subscription and completion flags in step with the logged-in user. On logout
 * both flags are cleared and the account id is set to null. On login the account id is set, and
 * the code asks whether that account received the demo registration treatment and, only if it did,
 * whether it received the demo end treatment. Both answers are written into DemoManager, whose
 * setters raise the demo-mode event. The query subscription is disposed together with this object.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Zenject;
using UniRx;
using TalreLin.Treatments;
using TalreLin.Analytics;

namespace TalreLin.School.Demo
{
  public class DemoController : MonoBehaviour
  {
    [Inject]
    private ILoginAccessController loginAccessController;
    [Inject]
    private DemoManager demoManager;
    [Inject]
    private TreatmentsManager treatmentsManager;
    // Bound by the product menu at launch.
    [InjectOptional]
    private DemoManagerInstaller.Settings settings;

    void Start()
    {
      loginAccessController.OnCurrentUserChanged += OnCurrentUserChanged;
    }

    private void OnDestroy()
    {
      loginAccessController.OnCurrentUserChanged -= OnCurrentUserChanged;
    }

    private void OnCurrentUserChanged(IUserInfo currentUser)
    {
      if (currentUser == null)
      {
        treatmentsManager.SetAccountID(null);
        demoManager.UserHasSubscribedDemo = false;
        demoManager.UserHasCompletedDemo = false;
      }
      else
      {
        // When the optional launch settings request it, a custom account id replaces the user's
        // id, so the queries below read that account's treatments.
        treatmentsManager.SetAccountID(settings != null && settings.useCustomAccountID ? settings.customAccountID : currentUser.Id);

        // A false registration answer is dropped by Where, so neither flag is written for it and
        // no completion query is issued. Merge(1) runs one completion query at a time.
        DemoManager
          .HasSubscribedDemoQuery(treatmentsManager)
          .Where(hasSubscribed => hasSubscribed == true)
          .Do(hasSubscribed =>
          {
            demoManager.UserHasSubscribedDemo = hasSubscribed;
          })
          .Select(_ => DemoManager.HasCompletedDemoQuery(treatmentsManager))
          .Merge(1)
          .Subscribe(
            hasCompleted =>
            {
              demoManager.UserHasCompletedDemo = hasCompleted;
            },
            ex =>
            {
              demoManager.UserHasCompletedDemo = true; //just don't allow demo action if something's fishy
              Debug.LogException(ex);
            })
          .AddTo(this);
      }
    }

  }
}
