/*
 * Convenience overloads that all forward to Request<bool>, so they reach whichever provider the
 * manager has for bool. A null or empty cancel label makes the dialog non-cancellable.
 */
using System;

namespace TalreLin.AccountServices.UserDialog.Choice
{
  public static class
    UserChoiceDialogExtension
  {
    public static IObservable<bool>
      RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel)
    {
      // No extra arguments are passed, so the progress view stays hidden.
      return manager.Request<bool>(title, message, ok, cancel);
    }

    public static IObservable<bool>
      RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel, bool progress)
    {
      // The bool becomes args[0], which UserChoiceDialog reads to decide whether the progress view
      // shows.
      return manager.Request<bool>(title, message, ok, cancel, progress);
    }

    /// <summary>
    /// A single button, no cancel; hideButtons turns the progress view on.
    /// </summary>
    public static IObservable<bool>
      RequestChoice(this IUserDialogManager manager, string title, string message, string choicesA, bool hideButtons = false)
    {
      return manager.Request<bool>(title, message, choicesA, null, hideButtons);
    }
  }
}
