/*
 * A single locale button holding a culture name, a label and a flag. Setting Label or Flag also
 * updates the Text or Image, and a click raises onLocaleSelected with the stored culture name.
 * Start checks the three references, hooks up the click, and reapplies the serialized label and
 * flag so Inspector values appear on screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.Glocalization
{
  public class LocaleSelectionMenuButton : valrovia.ViewSystem.View, ILocaleSelectionMenuButton
  {
    [Header("Parameters")]

    [SerializeField]
    private string cultureName;

    [SerializeField]
    private string label;

    [SerializeField]
    private Sprite flag;

    [Header("Dependencies")]

    [SerializeField]
    private Button button;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Text text;

    public event LocaleEvent onLocaleSelected;

    public string Label
    {
      get
      {
        return label;
      }

      // This can run before Start on a freshly instantiated prefab, so text must already be set in
      // the prefab.
      set
      {
        label = value;
        text.text = label;
      }
    }

    public Sprite Flag
    {
      get
      {
        return flag;
      }

      set
      {
        flag = value;
        image.sprite = flag;
      }
    }

    public string CultureName
    {
      get
      {
        return cultureName;
      }

      // No UI element shows the culture name, so unlike Label and Flag this setter updates nothing
      // on screen.
      set
      {
        cultureName = value;
      }
    }

    public Transform Transform { get { return transform; } }

    public override void Start()
    {
      base.Start();

      if (!button)
      {
        throw new MissingReferenceException("button field is not defined");
      }

      if (!image)
      {
        throw new MissingReferenceException("button field is not defined");
      }

      if (!text)
      {
        throw new MissingReferenceException("button field is not defined");
      }

      button.onClick.AddListener(OnClick);
      // These lines re-run the setters so that values serialized in the Inspector reach the Text
      // and Image.
      Label = label;
      Flag = flag;
    }

    /// <summary>
    /// This sends the current culture name, which the controller overwrites when this button acts
    /// as the menu launcher.
    /// </summary>
    private void OnClick()
    {
      if (onLocaleSelected != null)
      {
        onLocaleSelected(cultureName);
      }
    }
  }
}
