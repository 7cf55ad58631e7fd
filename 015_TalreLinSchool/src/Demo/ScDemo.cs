/*
 * Runs the paged demo scene, showing one page panel at a time. Buttons start demo games with
 * preset config files, open mail drafts or web pages, or return to the main menu and mark the demo
 * completed. The page index is static, so it outlives scene loads: starting a game advances it
 * before leaving, and the next load of this scene resumes on a later page.
 */
using System.Text;
using static TalreLin.AccountServices.TeacherAccess.TeacherWeb;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Configs;
using TalreLin.Treatments;
using Ralvania.Profiles;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using TalreLin.Zenject.SceneContextHierarchy;
using WebSettings = TalreLin.AccountServices.TeacherAccess.TeacherWeb.Settings;

namespace TalreLin.School.Demo
{
  public class ScDemo : MonoBehaviour
  {
    [field: Inject]
    public DemoManager DemoManager { get; }
    [Inject]
    private IProfileManager profileManager;
    [Inject]
    protected ConfigBypasser configBypasser;
    [Inject]
    protected TreatmentsManager m_TreatmentsManager;
    [Inject]
    private DemoManager.Settings demoSettings;
    [Inject]
    private WebSettings webSettings;
    [Inject]
    private ISceneContextLoader sceneContextLoader;

    [SerializeField]
    private RectTransform[] LText;
    [SerializeField]
    private RectTransform FirstTextWithoutGamesAndNoomBook;
    [SerializeField]
    private RectTransform SecondTextWithoutAsses;
    [SerializeField]
    private RectTransform PanelFinalWithWebSiteLinks;
    [SerializeField]
    private Button ButtonPrevious;
    [SerializeField]
    private Button ButtonNext;
    [SerializeField]
    private Button ButtonReturn;
    [SerializeField]
    private Button ButtonMegaSandbox;
    [SerializeField]
    private Button ButtonSandbox;
    [SerializeField]
    private Button ButtonQuiz;
    [SerializeField]
    private Button ButtonReturn2;
    [SerializeField]
    private Button ButtonMeetUs;
    [SerializeField]
    private Button ButtonFriends;
    [SerializeField]
    private Button ButtonWebSite;
    [SerializeField]
    private Button ButtonTeacherGuide;
    [SerializeField]
    private Button ButtonFriends2;
    [SerializeField]
    private Button ButtonReturn3;
    private AliasMgr alias;
    /// <summary>
    /// Shared by all instances and kept across scene loads until ReturnToMenu or RestartDemo sets
    /// it back to 0.
    /// </summary>
    private static int CurrentPage = 0;

    private void Start()
    {

      alias = new AliasMgr();

      var res = Resources.Load<TextAsset>("SceneAlias");
      alias.Register(res.text);
      
      // Settings swap panels at fixed indices: alternative pages at 0 and 1, and the website-links
      // panel at 5. That last case needs LText to hold at least six entries.
      if (!demoSettings.showGamesAndNoomBook)
      {
        LText[0] = FirstTextWithoutGamesAndNoomBook;
      }
      if (!demoSettings.showAssesInMethod)
      {
        LText[1] = SecondTextWithoutAsses;
      }
      if (demoSettings.showPanelFinalWithWebSiteLinks)
      {
        LText[5] = PanelFinalWithWebSiteLinks;
      }

      ShowPage(CurrentPage);

      ButtonPrevious.onClick.AddListener(PreviousPage);
      ButtonNext.onClick.AddListener(NextPage);
      ButtonReturn.onClick.AddListener(ReturnToMenu);
      ButtonMegaSandbox.onClick.AddListener(StartMegaSandbox);
      ButtonSandbox.onClick.AddListener(StartSandbox);
      ButtonQuiz.onClick.AddListener(StartQuiz);
      ButtonMeetUs.onClick.AddListener(StartMeetUs);
      ButtonFriends.onClick.AddListener(StartFriends);
      ButtonReturn2.onClick.AddListener(FinishDemo);
      ButtonWebSite.onClick.AddListener(StartWebsite);
      ButtonTeacherGuide.onClick.AddListener(TeacherGuide);
      ButtonFriends2.onClick.AddListener(StartFriends);
      ButtonReturn3.onClick.AddListener(FinishDemo);

      // Start is reported whenever the scene opens on page 0. End is reported on the last page,
      // and that is the treatment HasCompletedDemoQuery looks for.
      if( CurrentPage == 0 )
      {
        m_TreatmentsManager.ReportTreatment(string.Format("DBSchool.Demo{0}.Start",TalreLin.Analytics.AppInfoUtility.GetVersionMajor()));
      }
      if (CurrentPage == LText.Length - 1)
      {
        m_TreatmentsManager.ReportTreatment(string.Format("DBSchool.Demo{0}.End",TalreLin.Analytics.AppInfoUtility.GetVersionMajor()));
      }
    }

    private void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        // Escape goes to the hub as a sibling scene without resetting the page or marking the demo
        // completed.
        sceneContextLoader.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
      }
    }

    public void NextPage()
    {
      if (CurrentPage < LText.Length - 1)
      {
        ++CurrentPage;
      }
      ShowPage(CurrentPage);
    }

    public void PreviousPage()
    {
      if (CurrentPage > 0)
      {
        --CurrentPage;
      }
      ShowPage(CurrentPage);
    }

    private void ShowPage(int which)
    {
      // Only the panel at index which is activated, so an out-of-range index hides all panels.
      for (int i = 0; i < LText.Length; ++i)
      {
        LText[i].gameObject.SetActive(i == which);
      }
      // Next is visible only while CurrentPage is 0 or 1, and Previous is hidden on every page.
      ButtonNext.gameObject.SetActive(CurrentPage < 2);
      ButtonPrevious.gameObject.SetActive(false);
    }

    private void ReturnToMenu()
    {
      // Completed set to true makes UserShouldPlayDemo false, so DemoManager raises its event with
      // demo mode off.
      CurrentPage = 0;
      DemoManager.UserHasCompletedDemo = true;

      sceneContextLoader.LoadSceneAsync("MainMenu", LoadSceneMode.Single);
    }
    private void FinishDemo()
    {
      ReturnToMenu();
    }
    private void RestartDemo()
    {
      CurrentPage = 0;
      ShowPage(CurrentPage);
    }

    public void StartMegaSandbox()
    {
      // The demo config is chosen before the game scene loads. The page then advances by 3, so
      // returning from page 2, for example, resumes on page 5.
      configBypasser.SetConfigFile("Demo/Gym_Mega_Sandbox_Demo");

      sceneContextLoader.LoadSceneAsync("ScMegaSandBox", LoadSceneMode.Single, LoadSceneRelationship.Sibling);

      CurrentPage += 3;
    }

    public void StartSandbox()
    {
      configBypasser.SetConfigFile("Demo/Gym_Sign_Sandbox_Demo");

      sceneContextLoader.LoadSceneAsync("ScSignSbx", LoadSceneMode.Single, LoadSceneRelationship.Sibling);

      // Advances one page, so coming back from this game shows the following page.
      ++CurrentPage;
    }

    public void StartQuiz()
    {
      configBypasser.SetConfigFile("Demo/Gym_GreaterThan_Quiz_Demo");

      sceneContextLoader.LoadSceneAsync("ScGreaterThan", LoadSceneMode.Single, LoadSceneRelationship.Sibling);

      ++CurrentPage;
    }

    public void StartMeetUs()
    {
      m_TreatmentsManager.ReportTreatment(string.Format("DBSchool.Demo{0}.ButtonGetInfo", TalreLin.Analytics.AppInfoUtility.GetVersionMajor()));
      var contactUsEndPoint = LegacyLocalizationManager.Get("Gym.Demo.MailingButton.ContactUsAdress");      
      OpenMail(contactUsEndPoint);
    }

    public void StartFriends()
    {
      m_TreatmentsManager.ReportTreatment(string.Format("DBSchool.Demo{0}.ButtonFriends", TalreLin.Analytics.AppInfoUtility.GetVersionMajor()));
      var shareFriendTtitle = LegacyLocalizationManager.Get("Gym.Demo.MailingButton.ShareFriendsTitle");
      var shareFriendBody = LegacyLocalizationManager.Get("Gym.Demo.MailingButton.ShareFriendsText");     
      OpenMail("", shareFriendTtitle, shareFriendBody);
    }

    public void StartWebsite()
    {
      Application.OpenURL(webSettings.Home);
    }

    public void TeacherGuide()
    {
      Application.OpenURL(webSettings.TeacherGuide);
    }

    private void OpenMail(string to = "", string subject = "", string body = "")
    {
      // Example: OpenMail("", "Hi there", "") opens "mailto:?subject=Hi%20there&body=".
      Application.OpenURL(
         new StringBuilder()
          .Append("mailto:").Append(to)
          .Append("?subject=").Append(EscapeStringForMail(subject))
          .Append("&body=").Append(EscapeStringForMail(body))
          .ToString()
        );
    }

    private string EscapeStringForMail(string value)
    {
      // EscapeURL turns spaces into '+' and a real plus into %2B, so replacing '+' turns only the
      // spaces into %20.
      return WWW.EscapeURL(value).Replace("+", "%20");
    }
  }
}
