/*
 * Sends the user from an outdated-app dialog to the app catalog page, which opens only in teacher
 * mode. When the dialog is validated with teacher mode off, teacher access is requested first. A
 * request that completes without cancellation turns teacher mode on, and the catalog URL from the
 * teacher web settings then opens. DisplayDialog makes the dialog visible.
 */
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.StatusMenu.Views;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class OutdatedAppDialogController : MonoBehaviour
    {
        [Inject] private TalreLin.AccountServices.TeacherAccess.TeacherMode teacherMode;
        [Inject] private TalreLin.AccountServices.TeacherAccess.TeacherModeViewController teacherAccess;
        
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;
        [SerializeField] [InjectOptional] private TalreLin.AccountServices.TeacherAccess.TeacherWeb.Settings settings;

        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
        }

        private async void OnValidated()
        {
            if (!teacherMode.Active)
            {
                await RequestTeacherAccess();
            }

            // Checked again after the request, because a cancelled request leaves teacher mode
            // off. In that case nothing opens.
            if (teacherMode.Active)
            {
                UnityEngine.Application.OpenURL(settings.AppCatalog);
            }
        }

        private async UniTask RequestTeacherAccess()
        {
            // SuppressCancellationThrow turns cancellation into a true result instead of an
            // exception. The negation therefore activates teacher mode only when the request
            // finished without being cancelled. The token is cancelled when this object is
            // destroyed.
            if (!await teacherAccess.RequestAccess(gameObject.GetCancellationTokenOnDestroy()).SuppressCancellationThrow())
            {
                teacherMode.Active = true;
            }
        }

        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
        }

        public void DisplayDialog()
        {
            simpleDialogView.SetVisible(true);
        }
    }
}
