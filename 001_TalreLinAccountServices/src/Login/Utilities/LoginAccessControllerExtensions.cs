/*
 * Wraps a login-access controller with dialog-driven flows and localized strings. Login and logout
 * each race the controller call against a busy dialog with UniTask.WhenAny, and the first to
 * finish decides the result. A linked cancellation source, cancelled or disposed in finally, tears
 * down whatever is still pending. Failures go through DisplayLoginAccessErrorMessage, which picks
 * a no-connection or a generic message. LogoutWithUserDialog adds a confirm step on a view, retry
 * dialogs built on LogoutWithUserCancellation, and an optional forced logout through ForceLogout.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Utilities
{    
    public static class LoginAccessControllerExtensions
    {
        /// This method can be used to workaround LoginAccess.LoadSession() deserialization issues.
        public static void LoadSessionSafely(this ILoginAccessController controller, IFullDataStorage storage)
        {
            // Only the four listed exception types are caught, and any other exception propagates.
            // On a match the error is logged wrapped with context, and the "LoginAccess.Save" key
            // is deleted from the given storage.
            try
            {
                controller.LoadSession();
            }
            catch (Exception e) when (e is InvalidOperationException || e is NullReferenceException ||
                                      e is Newtonsoft.Json.JsonReaderException || e is Newtonsoft.Json.JsonSerializationException)
            {
                Debug.LogException(new System.Exception("LoginAccess.LoadSession Deserialization issue workaround", e));
                storage.DeleteKey("LoginAccess.Save");
            }
        }     
        
        #region Translation get

        //Common
        public static string Cancel => LegacyLocalizationManager.Get("TalreLin.Cancel");
        /// <summary>
        /// Each getter calls LegacyLocalizationManager.Get on every access, so nothing is cached
        /// between calls.
        /// </summary>
        public static string TryAgain => LegacyLocalizationManager.Get("TalreLin.TryAgain");
        
        //LogIn
        public static string LogIn => LegacyLocalizationManager.Get("TalreLin.Login.LogIn");
        
        // CheckBox LogOut
        public static string LogOutDialogMessage(string userName) => LegacyLocalizationManager.Get("TalreLin.StatusMenu.LogoutDialogMessage", userName);
        // Button LogOut
        public static string LogOut => LegacyLocalizationManager.Get("TalreLin.Login.LogOut");

        //Error Message
        public static string NoConnexion_Message => LegacyLocalizationManager.Get("TalreLin.Dialog.NoConnexion.Message");
        public static string SomethingWrong_Message => LegacyLocalizationManager.Get("TalreLin.Dialog.SomethingWrong.Message");
        public static string Ok => LegacyLocalizationManager.Get("TalreLin.Ok");
        
        //LogginIn
        public static string LoggingInTitle => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Title");
        public static string LoggingInMessage => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Message");
        public static string LoggingIn_Cancel => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Cancel");
        
        //Warning Message bottom
        public static string WarnLoggedIn_Title => LegacyLocalizationManager.Get("TalreLin.Login.LogIn.SuccessDialog.Title");
        public static string WarnLoggedIn_Message(string userName) => LegacyLocalizationManager.Get("TalreLin.Login.LogIn.SuccessDialog.Message", userName);
        
        //LoggedOut
        public static string ForceLogoutTitle => LegacyLocalizationManager.Get("TalreLin.Login.ForceLogoutTitle");
        public static string ForceLogoutWarning => LegacyLocalizationManager.Get("TalreLin.Login.ForceLogoutWarning");
        public static string LogoutAnyways => LegacyLocalizationManager.Get("TalreLin.Login.LogoutAnyways");
        public static string LoggingOut => LegacyLocalizationManager.Get("TalreLin.Login.LoggingOut");
        
        #endregion
                
        
        /// <summary>
        /// Returns (cancelled through the token, result of the choice). SuppressCancellationThrow
        /// turns token cancellation into the first flag instead of an exception. With allowTryAgain
        /// the buttons are TryAgain and Cancel; otherwise there is a single Ok button and a null
        /// cancel button.
        /// </summary>
        public static UniTask<(bool isCancelled, bool isCanceledConfirm)> DisplayLoginAccessErrorMessage(
            this IUserDialogManager userDialog, string title, Exception e, bool allowTryAgain = false,
            CancellationToken cancellationToken = default)
        {

            string button = allowTryAgain ? TryAgain : Ok;
            string cancelButton = allowTryAgain ? Cancel : null;

            // A backend or cloud-storage network failure gets the no-connection message only when
            // it is the inner exception of a LoginAccessException, and that case is not logged.
            if (e is LoginAccessException && (e.InnerException is BackendNetworkException ||
                                              e.InnerException is Ralvania.CloudStorage.Models.CloudStorageNetworkException))
            {
                return userDialog.RequestChoice(title, NoConnexion_Message, button, cancelButton).ToUniTask(false, cancellationToken)
                    .SuppressCancellationThrow();
            }
            
            // Every other exception is logged and shown with the generic message.
            Debug.LogException(new Exception($"Something went wrong during logging. {e.GetType()}: {e.Message}",e));
            return userDialog.RequestChoice(title, SomethingWrong_Message, button, cancelButton).ToUniTask(false, cancellationToken).SuppressCancellationThrow();
        }
        
        public static async UniTask<IUserInfo> LoginWithUserDialog(this ILoginAccessController controller, 
            IUserDialogManager userDialog, bool loggedInConfirmationMessageEnabled = false,
            CancellationToken cancellationToken = default)
        {
            // The linked source lets the finally block stop both the login and the busy dialog
            // without cancelling the caller's token.
            var cancelCancelTask = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                UniTask<IUserInfo> loginTask = controller.Login(cancelCancelTask.Token);

                UniTask<(bool isCancelled, bool isCanceledConfirm)> waitInput =
                    userDialog.RequestChoice(LoggingInTitle, LoggingInMessage, LoggingIn_Cancel,
                            hideButtons: true)
                        .ToUniTask(false, cancelCancelTask.Token).SuppressCancellationThrow();
 

                (bool isCanceled, bool isCanceledConfirm) isCanceled;
                // WhenAny yields the winner's index plus both results, and the loser's result
                // stays default. If login wins, isCanceled is (false, false). If the dialog wins,
                // userInfo is null.
                IUserInfo userInfo;
                (_, userInfo, isCanceled) = await UniTask.WhenAny(loginTask,waitInput);
                
                //If login canceled
                if (isCanceled.isCanceled || isCanceled.isCanceledConfirm)
                {
                    // Thrown when the dialog finished cancelled or with a true result. The catch
                    // below rethrows it with no logout and no error dialog.
                    throw new OperationCanceledException(
                        $"The user cancelled the login. isCancelled:{isCanceled.isCanceled} isCanceledConfirm:{isCanceled.isCanceledConfirm}");
                }
                
                //Show Success
                if (loggedInConfirmationMessageEnabled)
                {
                    // The success dialog is started but not awaited, so the user info is returned
                    // while the dialog may still be showing. It uses the caller's token, so the
                    // finally block does not close it.
                    waitInput = userDialog.RequestChoice(WarnLoggedIn_Title,
                            WarnLoggedIn_Message(userInfo.UserName), Ok)
                        .ToUniTask(false, cancellationToken).SuppressCancellationThrow();
                }

                return userInfo;
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException)
                    throw;

                // Even though login threw, a controller that reports logged in is logged out with
                // the caller's token before the error is shown.
                if (controller.LoggedIn)
                {
                    // if login is fail async, logout
                    await controller.Logout(cancellationToken);
                }

                // The error dialog is awaited before rethrowing, so the caller sees the exception
                // only after the dialog ends.
                await DisplayLoginAccessErrorMessage(userDialog, LogIn , e, cancellationToken: cancelCancelTask.Token);
                throw;
            }
            finally
            {
                // WhenAny does not stop the losing task, so cancelling here ends whichever of the
                // login or the dialog is still pending.
                cancelCancelTask.Cancel();
                cancelCancelTask.Dispose();
            }
        }

        public static async UniTask<IUserInfo> LogoutWithUserCancellation(this ILoginAccessController controller, 
            IUserDialogManager userDialog, bool showErrorMessage = false, CancellationToken cancellationToken = default)            
        {
            var cancelCancelTask = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                UniTask<IUserInfo> logoutTask = controller.Logout(cancelCancelTask.Token);
                
                UniTask<(bool isCancelled, bool isCanceledConfirm)> waitInput =
                    userDialog.RequestChoice(LogOut, LoggingOut, Cancel,
                            hideButtons: true)
                        .ToUniTask(false, cancelCancelTask.Token).SuppressCancellationThrow();

                // As in login, userInfo is null if the dialog wins, and the dialog flags are
                // (false, false) if logout wins.
                var (_, userInfo, isCanceled) = await UniTask.WhenAny(logoutTask, waitInput);
                if (isCanceled.isCancelled || isCanceled.isCanceledConfirm)
                {
                    throw new OperationCanceledException("The user cancelled the logout");
                }

                return userInfo;
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException)
                    throw;

                if (!controller.LoggedIn)
                {
                    // logout was too late
                    Debug.LogError("The logout was cancelled but too late");
                }
                
                // By default no dialog is shown here. The retry loop in LogoutWithUserDialog calls
                // this method without it.
                if (showErrorMessage)
                {
                    await DisplayLoginAccessErrorMessage(userDialog, LogOut , e, cancellationToken: cancelCancelTask.Token);
                }
                
                throw;
            }
            finally
            {
                cancelCancelTask.Cancel();
                cancelCancelTask.Dispose();
            }
        }

        public static async UniTask<IUserInfo> LogoutWithUserDialog(this ILoginAccessController controller,
            LoginAccessSimpleDialogView view,
            IUserDialogManager userDialog, int allowedRetries = 1, bool allowForceQuit = false,
            CancellationToken cancellationToken = default)
        {
            // One linked source serves the logout call, the error dialogs, the force-logout prompt
            // and a registration that cancels the confirm wait. ViewOnOnClose cancels it.
            var cancelCancelTask = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Completed by ViewOnOnValidate and cancelled by ViewOnOnCancel or by the token. The
            // handlers then set it to null, so later events do nothing.
            var confirmTask = new UniTaskCompletionSource();

            try
            {
                // The registration is disposed at the end of this try block, before the source
                // itself is disposed in finally.
                using var _ = cancelCancelTask.Token.Register(() =>
                    confirmTask?.TrySetCanceled());

                view.State = LoginAccessSimpleDialogView.ViewState.Interactive;
                view.SetVisible(true);

                // Before confirmation, Close counts as cancel. After confirmation, a second Close
                // handler is added that aborts the running logout instead.
                view.OnCancel += ViewOnOnCancel;
                view.OnValidate += ViewOnOnValidate;
                view.OnClose += ViewOnOnCancel;
                view.OnVisibleChange += ViewOnOnVisibleChange;

                try
                {
                    await confirmTask.Task;
                    //confirm time off the dialog
                    view.State = LoginAccessSimpleDialogView.ViewState.Waiting;
                }
                catch (OperationCanceledException) // Cancel button
                {
                    // Cancel, close, a visibility change or token cancellation before confirmation
                    // ends the flow with null and no logout.
                    return null;
                }

                // From here on, closing the view cancels the linked source. If Logout then throws
                // OperationCanceledException, that exception is caught below and the method
                // returns null.
                try
                {
                    //cancel on close
                    view.OnClose += ViewOnOnClose;


                    //proceeding with LoginAccess logout
                    await controller.Logout(cancelCancelTask.Token);

                    if (view)
                    {
                        view.SetVisible(false);
                    }
                }
                catch (OperationCanceledException) // closed by the user
                {
                    
                }
                catch (LoginAccessException e) //The logout failed
                {
                    if (view)
                    {
                        view.SetVisible(false);
                    }

                    // With allowedRetries 0 the plain error dialog is shown once. A negative value
                    // skips both that dialog and the retry loop and goes straight to the
                    // force-logout option.
                    if (allowedRetries == 0)
                    {
                        await DisplayLoginAccessErrorMessage(userDialog, LogOut, e, cancellationToken: cancelCancelTask.Token);
                    }

                    if (allowedRetries > 0)
                    {
                        // Each pass shows the error with Try again and Cancel. A successful retry
                        // returns its user info, and any failure, including a user cancel, uses up
                        // one retry. With allowedRetries 2 and two failed retries, the count
                        // reaches 0 and control falls through to the force-logout prompt.
                        do
                        {
                            //logout failed display error with retry option
                            var (isCancelled, isCanceledConfirm) = await DisplayLoginAccessErrorMessage(userDialog,
                                LogOut, e, true, cancelCancelTask.Token);


                            // The second flag is the chosen button's result, so false means Try
                            // again was not picked.
                            if (isCancelled || !isCanceledConfirm)
                            {
                                //closed or cancelled
                                return null;
                            }

                            try
                            {
                                return await LogoutWithUserCancellation(controller,
                                    userDialog, cancellationToken: cancelCancelTask.Token);
                            }
                            catch (Exception)
                            {
                                allowedRetries--;
                            }
                        } while (allowedRetries > 0);
                    }

                    if (allowForceQuit)
                    {
                        await UniTask.Delay(200, false, cancellationToken: cancelCancelTask.Token);
                        var (isCanceled, logoutAnyway) = await userDialog.RequestChoice(ForceLogoutTitle,
                            ForceLogoutWarning, LogoutAnyways, Cancel).ToUniTask(false, cancelCancelTask.Token).SuppressCancellationThrow();
                        
                        if (!isCanceled && logoutAnyway)
                        {
                            await ForceLogout(controller);
                        }
                    }

                    
                }

                // Also reached after a successful first logout, since that result is not returned,
                // so null alone does not mean failure.
                return null;
            }
            finally
            {
                // Only the Close handlers are removed here. The Cancel, Validate and VisibleChange
                // handlers are removed only inside ViewOnOnCancel and ViewOnOnValidate.
                view.OnClose -= ViewOnOnCancel;
                view.OnClose -= ViewOnOnClose;
                cancelCancelTask.Dispose();
            }

            void ViewOnOnVisibleChange(IView v)
            {
                ViewOnOnCancel();
            }

            void ViewOnOnCancel()
            {
                // The null check makes later cancel events do nothing, such as Close after
                // Validate.
                if (confirmTask == null)
                    return;
                
                view.OnCancel -= ViewOnOnCancel;
                view.OnValidate -= ViewOnOnValidate;

                view.OnVisibleChange -= ViewOnOnVisibleChange;
                confirmTask?.TrySetCanceled();
                confirmTask = null;
            }

            void ViewOnOnValidate()
            {
                view.OnCancel -= ViewOnOnCancel;
                view.OnValidate -= ViewOnOnValidate;
                view.OnVisibleChange -= ViewOnOnVisibleChange;
                confirmTask?.TrySetResult();
                confirmTask = null;
            }

            void ViewOnOnClose()
            {
                // Aborts the pending logout or any dialog awaiting the linked token. The handler
                // removes itself, so it acts once.
                cancelCancelTask.Cancel();
                view.OnClose -= ViewOnOnClose;
            }
        }

        public static UniTask<IUserInfo> ForceLogout(this ILoginAccessController loginAccessController)
        {
            // Prefers a dedicated force-logout implementation. Otherwise it falls back to an
            // ordinary Logout on the concrete LoginAccessController with no cancellation token,
            // and it throws for any other controller type.
            var forceLogoutController = loginAccessController as ILoginAccessForceLogoutController;
            if (forceLogoutController != null)
            {
                return forceLogoutController.ForceLogout();
            }
            
            var concreteController = loginAccessController as LoginAccessController;
            if (concreteController != null)
            {
                return concreteController.Logout();
            }

            throw new InvalidOperationException(
                $"Impossible to force logout with controller {loginAccessController.GetType().Name}");
        }
    }
}
