/*
 * At Start, treats the current content of each child Text, including inactive children, as a
 * localization key and replaces it with the translation. If the lookup is empty or returns the key
 * unchanged, the text is left as is, with a warning when verbose is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Helps
{
  public class HelpLocator : MonoBehaviour
  {
    [SerializeField]
    private bool verbose;
    
    private void Start()
    {
      foreach (var text in GetComponentsInChildren<Text>(true))
      {
        var key = text.text;
        var localization = LegacyLocalizationManager.Get(key);
        if (string.IsNullOrEmpty(localization) || string.Equals(localization, key))
        {
          if (verbose)
          {
            Debug.LogWarning("Could not locate key " + key);
          }
        }
        else
        {
          text.text = localization;
        }
      }
    }
  }
}
