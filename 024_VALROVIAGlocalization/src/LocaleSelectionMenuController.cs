/*
 * Supplies the base controller with a menu and an optional launcher button taken from the
 * Inspector; if the launcher is left empty, the base skips launcher setup.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
  public class LocaleSelectionMenuController : LocaleSelectionMenuControllerBase
  {
    [Header("Parameters (optional)")]
    [SerializeField]
    private LocaleSelectionMenuButton myLocaleChoiceMenuLauncher;

    [Header("Dependencies")]
    [SerializeField]
    private LocaleSelectionMenu myLocaleChoiceMenu;
    override protected ILocaleSelectionMenu LocaleSelectionMenu { get { return myLocaleChoiceMenu; } }
    override protected ILocaleSelectionMenuButton LocaleSelectionMenuLauncher { get { return myLocaleChoiceMenuLauncher; } }
  }
}
