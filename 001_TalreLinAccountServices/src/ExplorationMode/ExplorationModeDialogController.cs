/*
 * Wires two buttons to open the contact form and the exploration teacher guide addresses taken
 * from the injected teacher web settings. A public hook shows the dialog view only while teacher
 * mode is active. Listeners added on Start are removed on destroy.
 */
using TalreLin.AccountServices.TeacherAccess;
using static TalreLin.AccountServices.TeacherAccess.TeacherWeb;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationModeDialogController : MonoBehaviour
    {
        [Inject] private TeacherMode teacherMode;
        [Inject] private Settings teacherWebSettings;
        [SerializeField] private View view;
        [SerializeField] private Button contactButton;
        [SerializeField] private Button teacherGuideButton;

        private void Start()
        {
            contactButton.onClick.AddListener(OnContactSelection);
            teacherGuideButton.onClick.AddListener(OnTeacherGuideSelection);
        }

        private void OnTeacherGuideSelection()
        {
            Application.OpenURL(teacherWebSettings.ExplorationTeacherGuide);
        }

        private void OnContactSelection()
        {
            Application.OpenURL(teacherWebSettings.ContactForm);
        }
        
        /// <summary>
        /// Public so it can be called from outside this class, for example from a UI event; it does
        /// nothing when teacher mode is not active.
        /// </summary>
        public void OnExplorationModeVisibleComponentSelection()
        {
            if(teacherMode.Active)
                view.SetVisible(true);
        }

        private void OnDestroy()
        {
            // RemoveAllListeners also removes any other listeners that were added to these
            // buttons.
            teacherGuideButton.onClick.RemoveAllListeners();
            contactButton.onClick.RemoveAllListeners();
        }
    }
}
