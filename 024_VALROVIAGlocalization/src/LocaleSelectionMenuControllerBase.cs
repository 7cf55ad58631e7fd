/*
 * Connects a LocaleManager to a selection menu and an optional launcher button. While enabled, it
 * is registered as a locale handler, so OnLocaleSet stores the locale and UI locale and updates
 * the launcher's culture, flag and label. Start fills the menu with one button per available
 * locale and subscribes to it. A menu choice is passed to the manager's SetLocaleUI, and a
 * launcher click toggles the menu. localeManager is injected by Zenject and must be set before
 * OnEnable runs.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
  abstract public class LocaleSelectionMenuControllerBase : MonoBehaviour, ILocaleSelectionMenuController, ILocaleHandler
  {
    [Zenject.InjectAttribute]
    protected LocaleManager localeManager;

    abstract protected ILocaleSelectionMenu LocaleSelectionMenu { get; }
    abstract protected ILocaleSelectionMenuButton LocaleSelectionMenuLauncher { get; }

    /// <summary>
    /// These hold the last values received through OnLocaleSet and stay null until that first call.
    /// </summary>
    protected Glocale locale;
    protected Glocale localeUI;

    protected ILocaleSelectionMenu localeSelectionMenu;
    protected ILocaleSelectionMenuButton localeSelectionMenuLauncher;

    public void OnEnable()
    {
      localeManager.RegisterLocaleHandler(this);
    }

    public void Start()
    {
      if (LocaleSelectionMenu == null)
      {
        throw new MissingReferenceException("Missing language choice menu field");
      }

      SetLocaleChoiceMenu(LocaleSelectionMenu);

      if (LocaleSelectionMenuLauncher != null)
      {
        SetLocaleChoiceMenuLauncher(LocaleSelectionMenuLauncher);
      }
    }

    public void OnDisable()
    {
      localeManager.UnregisterLocaleHandler(this);
    }

    public virtual void SetLocaleChoiceMenu(ILocaleSelectionMenu localeSelectionMenu)
    {
      if (localeSelectionMenu == null)
      {
        throw new System.ArgumentNullException("localeChoiceMenu");
      }

      // When a different menu replaces the previous one, the old menu stops reporting choices to
      // this controller.
      if (this.localeSelectionMenu != localeSelectionMenu && this.localeSelectionMenu != null)
      {
        this.localeSelectionMenu.onLocaleSelected -= OnLocaleChoice;
      }

      this.localeSelectionMenu = localeSelectionMenu;
      this.localeSelectionMenu.onLocaleSelected += OnLocaleChoice;

      // The Contains check means a repeated call adds only the locales still missing from the
      // menu.
      foreach (Glocale locale in localeManager.AvailableLocales)
      {
        if (!localeSelectionMenu.ContainsLocaleSelectionButton(locale.CultureName))
        {
          localeSelectionMenu.AddLocaleSelectionButton(locale.CultureName, locale.DisplayName, locale.FlagMedium);
        }
      }
    }

    public virtual void SetLocaleChoiceMenuLauncher(ILocaleSelectionMenuButton button)
    {
      if (button == null)
      {
        throw new System.ArgumentNullException("localeChoiceMenuButton");
      }

      if (button != localeSelectionMenuLauncher && localeSelectionMenuLauncher != null)
      {
        localeSelectionMenuLauncher.onLocaleSelected -= OnLocaleChoiceMenuButtonClick;
      }
      localeSelectionMenuLauncher = button;

      localeSelectionMenuLauncher.onLocaleSelected += OnLocaleChoiceMenuButtonClick;

      // This requires that OnLocaleSet has already delivered a UI locale; otherwise localeUI is
      // null and SetLocaleSelectionMenuLauncherState throws.
      SetLocaleSelectionMenuLauncherState(localeUI);
    }

    virtual public void OnLocaleSet(Glocale locale, Glocale localeUI)
    {
      this.locale = locale;
      this.localeUI = localeUI;

      if (localeSelectionMenuLauncher != null)
      {
        SetLocaleSelectionMenuLauncherState(localeUI);
      }
    }

    virtual protected void OnLocaleChoice(string cultureName)
    {
      // This only forwards the chosen culture to the manager as the new UI locale; hiding is left
      // to the menu itself.
      localeManager.SetLocaleUI(cultureName);
    }

    virtual protected void OnLocaleChoiceMenuButtonClick(string cultureName)
    {
      // The culture name sent by the launcher is ignored here; every click simply flips the menu's
      // visibility.
      localeSelectionMenu.SetVisible(!localeSelectionMenu.Visible);
    }

    /// <summary>
    /// This reuses the button type as the launcher, so its culture name is overwritten along with
    /// its flag and label.
    /// </summary>
    private void SetLocaleSelectionMenuLauncherState(Glocale locale)
    {
      if (!locale)
      {
        throw new System.ArgumentNullException("Locale parameter is invalid");
      }

      localeSelectionMenuLauncher.CultureName = locale.CultureName;
      localeSelectionMenuLauncher.Flag = locale.FlagMedium;
      localeSelectionMenuLauncher.Label = locale.DisplayName;
    }
  }
}
