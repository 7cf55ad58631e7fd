/*
 * Handles the Escape key in the hub every frame and closes one layer per press, in a fixed order.
 * That order is the logout dialog, then settings, then the digipad, then any screen other than
 * Main, then open status menus. On the main screen with nothing open, a student's press quits the
 * current profile session; any other user type sees the logout dialog.
 */
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.School.Hub.Digipad;
using TalreLin.School.Hub.Navigation;
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using Ralvania.Synchronization;

namespace TalreLin.School.Hub.Escape {
    public class HubEscapeController : ITickable {
        
        #region Injected Fields
        [Inject]
        private LoginAccessSimpleDialogView logoutDialog;
        
        [Inject]
        private IProfileSessionManager profileSessionManager;
        
        [Inject]
        private UserTypeManager userTypeManager;

        [Inject]
        private SettingMenuView setting;
        
        [Inject]
        private DigicodeManager digicode;
        
        [Inject]
        private NavigationManager navigator;

        [Inject]
        private List<LoginAccessStatusMenuView> menuViews;
        
        #endregion
        
        /// <summary>
        /// Set once so that repeated presses cannot start a second quit. It is never reset, so
        /// later presses in this state do nothing.
        /// </summary>
        private bool quit;

        public void Tick() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                
                if (logoutDialog.Visible) {
                    logoutDialog.SetVisible(false);
                    return;
                }

                if (setting.Visible) {
                    setting.SetVisible(false);
                    return;
                }

                if (digicode.DigipadVisible) {
                    digicode.Hide(1);
                    return;
                }
                
                if (this.navigator.CurrentScreen != ScreenType.Main) {
                    // Presses during a screen transition are ignored, not queued.
                    if (!this.navigator.Animating) {
                        // The intermediate session screen goes back to the basic session screen;
                        // every other non-main screen goes to Main.
                        if (this.navigator.CurrentScreen == ScreenType.SessionIntermediate) {
                            this.navigator.ChangeScreen_SessionBasic();
                        } else {
                            this.navigator.ChangeScreen_Main();                            
                        }
                    } 
                } else if(menuViews.Any(v => v.Visible)) {
                    // One press closes all the visible status menus together.
                    foreach (var menu in menuViews.Where(v => v.Visible)) {
                        menu.SetVisible(false);
                    }
                } else if (!quit) {
                    if (userTypeManager.UserType == UserType.Student) {
                        quit = true;
                        // The quit task is started without being awaited.
                        this.profileSessionManager.GetCurrent().Quit().Forget();                 
                    } else { 
                        logoutDialog.SetVisible(true);
                    } 
                }
                
            }

        }   
    }
}
