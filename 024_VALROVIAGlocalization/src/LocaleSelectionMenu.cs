/*
 * Shows one button per culture under a container transform and re-raises each button's click as
 * its own onLocaleSelected event, then hides itself if closeOnLocaleSelection is set. Start checks
 * the required references and wires the close button. Buttons are added and removed by culture
 * name, and duplicates are refused. The list of buttons is read back each time from the
 * container's children, so the container is the only record of which cultures are present.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.Glocalization
{
  public class LocaleSelectionMenu : valrovia.ViewSystem.View, ILocaleSelectionMenu
  {
    [Header("Parameters")]
    [SerializeField]
    protected string title;

    [SerializeField]
    protected bool closeOnLocaleSelection = true;

    [Header("Dependencies")]
    [SerializeField]
    protected LocaleSelectionMenuButton localeSelectionButtonPrefab;

    [SerializeField]
    protected Text titleText;

    [SerializeField]
    protected Transform container;

    [SerializeField]
    protected Button closeButton;

    public event LocaleEvent onLocaleSelected;

    public string Title
    {
      get { return title; }
      set
      {
        // Setting Title writes both the field and the Text, so titleText must already be assigned,
        // even if Title is set before Start has run.
        title = value; titleText.text = value;
      }
    }

    public bool CloseOnLocaleSelection
    {
      get { return closeOnLocaleSelection; }
      set { closeOnLocaleSelection = value; }
    }

    /// <summary>
    /// This is rebuilt from the container's children on every enumeration, so it reflects buttons
    /// added or detached since the last read.
    /// </summary>
    private IEnumerable<LocaleSelectionMenuButton> LocaleSelectionMenuButtons
    {
      get
      {
        foreach (Transform child in container)
        {
          yield return child.GetComponent<LocaleSelectionMenuButton>();
        }

        yield break;
      }
    }

    /// <summary>
    /// Buttons already placed under the container in the scene are removed here, so only buttons
    /// added through AddLocaleSelectionButton remain.
    /// </summary>
    private void Awake()
    {
      ClearLocaleSelectionButtons();
    }

    public override void Start()
    {
      base.Start();

      if (!localeSelectionButtonPrefab)
      {
        throw new MissingReferenceException("Missing localeSelectionButtonPrefab mantadatory field");
      }

      if (!titleText)
      {
        throw new MissingReferenceException("Missing titleText mantadatory field");
      }

      if (!container)
      {
        throw new MissingReferenceException("Missing container mantadatory field");
      }

      if (!closeButton)
      {
        throw new MissingReferenceException("Missing close button mantadatory field");
      }

      closeButton.onClick.AddListener(OnClose);
    }

    private void OnClose()
    {
      SetVisible(false);
    }

    /// <summary>
    /// Every added button calls this. Subscribers are notified before the menu hides, so they still
    /// see it as visible.
    /// </summary>
    protected void OnLocaleSelected(string cultureName)
    {
      if (onLocaleSelected != null)
      {
        onLocaleSelected(cultureName);
      }

      if (closeOnLocaleSelection)
      {
        SetVisible(false);
      }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the buttons are detached from the container
    /// first and no longer count in ContainsLocaleSelectionButton.
    /// </summary>
    public void ClearLocaleSelectionButtons()
    {
      // ToList takes a snapshot, because SetParent(null) changes the child collection being
      // walked.
      foreach (LocaleSelectionMenuButton choiceButton in LocaleSelectionMenuButtons.ToList())
      {
        choiceButton.transform.SetParent(null);
        Destroy(choiceButton.gameObject);
      }
    }

    public void AddLocaleSelectionButton(string cultureName, string label, Sprite flag)
    {
      // The check is plain string equality, so "en-US" and "en-us" count as different cultures.
      if (ContainsLocaleSelectionButton(cultureName))
      {
        throw new System.ArgumentException("The menu already contains a button for culture " + cultureName);
      }

      LocaleSelectionMenuButton localeSelectionButton = Instantiate(localeSelectionButtonPrefab, container);
      localeSelectionButton.CultureName = cultureName;
      localeSelectionButton.Label = label;
      localeSelectionButton.Flag = flag;
      // This routes the button's click through OnLocaleSelected, so listeners subscribe once to
      // the menu rather than to each button.
      localeSelectionButton.onLocaleSelected += OnLocaleSelected;
    }

    public void RemoveLocaleSelectionButton(string cultureName)
    {
      if (!ContainsLocaleSelectionButton(cultureName))
      {
        throw new System.ArgumentException("The menu does not contain a button for culture " + cultureName);
      }

      // Here the button is not detached first, so it remains a child until Destroy takes effect at
      // the end of the frame, and ContainsLocaleSelectionButton still reports it until then.
      Destroy(LocaleSelectionMenuButtons
          .Where(b => b.CultureName == cultureName)
          .FirstOrDefault().gameObject);
    }

    public bool ContainsLocaleSelectionButton(string cultureName)
    {
      // This is true when at least one child button carries that culture name.
      return LocaleSelectionMenuButtons
          .Where(b => b.CultureName == cultureName)
          .Count() > 0;
    }
  }
}
