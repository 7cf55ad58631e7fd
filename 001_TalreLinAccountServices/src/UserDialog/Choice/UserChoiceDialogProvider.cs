/*
 * Closes the generic provider over bool, so the manager routes bool requests to choice dialogs.
 */
namespace TalreLin.AccountServices.UserDialog.Choice
{
  public class
    UserChoiceDialogProvider : UserDialogProvider<bool>
  {
  }
}
