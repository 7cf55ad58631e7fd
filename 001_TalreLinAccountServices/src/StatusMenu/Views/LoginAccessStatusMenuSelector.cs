/*
 * Opens one of three status menus. In teacher mode, the big menu is used for teacher users and the
 * medium menu for students. Outside teacher mode, the small menu is used. The chosen menu is shown
 * only if its object is active and enabled; otherwise nothing opens.
 */
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class LoginAccessStatusMenuSelector : MonoBehaviour
    {
        [SerializeField] private LoginAccessStatusMenuView bigStatusMenu;
        [SerializeField] private LoginAccessStatusMenuView mediumStatusMenu;
        [SerializeField] private LoginAccessStatusMenuView smallStatusMenu;
        
        [Inject] private TeacherMode teacherMode;
        [Inject] private UserTypeManager userTypeManager;

        public void DisplayStatusMenu()
        {
            if (teacherMode.Active)
            {
                // Any other user type in teacher mode falls through both branches and opens no
                // menu.
                if (userTypeManager.UserType == UserType.Teacher && bigStatusMenu.isActiveAndEnabled)
                {
                    bigStatusMenu.SetVisible(true);
                }
                
                else if (userTypeManager.UserType == UserType.Student && mediumStatusMenu.isActiveAndEnabled)
                {
                    mediumStatusMenu.SetVisible(true);
                }
            }
            else if(smallStatusMenu.isActiveAndEnabled)
            {
                smallStatusMenu.SetVisible(true);
            }
        }
    }
}
