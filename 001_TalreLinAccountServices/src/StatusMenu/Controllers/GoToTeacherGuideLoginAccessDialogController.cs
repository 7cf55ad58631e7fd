/*
 * Opens a teacher guide web page when the user validates a simple login-access dialog, after
 * logging an analytics event. The URL comes from the teacher web settings. The exploration-mode
 * guide is chosen when exploration mode is enabled, and the regular guide otherwise.
 */
using UnityEngine;
using TalreLin.AccountServices.StatusMenu.Views;
using static TalreLin.AccountServices.TeacherAccess.TeacherWeb;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class GoToTeacherGuideLoginAccessDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;
        /// <summary>
        /// Can come from the inspector or from the container, because injection here is optional.
        /// </summary>
        [InjectOptional, SerializeField] private Settings settings;
        [Inject] private TalreLin.Analytics.IAnalytics analytics;
        [Inject] private ExplorationMode.ExplorationMode explorationMode;

        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
        }

        private void OnValidated()
        {
            analytics.LogEvent("Open Teacher Guide");
            
            // The mode is read at validation time, so a change after Start still picks the
            // matching guide.
            if (explorationMode.Enabled)
            {
                Application.OpenURL(settings.ExplorationTeacherGuide);
            }
            else
            {
                Application.OpenURL(settings.TeacherGuide);
            }
        }

        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
        }
    }
}
