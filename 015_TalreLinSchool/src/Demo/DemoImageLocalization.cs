/*
 * Swaps an image's sprite when the UI locale is set. It registers with the locale manager from
 * Start until OnDestroy, uses the Finnish sprite only for UI locale "fi-FI", and uses the
 * Norwegian sprite for every other locale.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Demo
{
  public class DemoImageLocalization : MonoBehaviour, ILocaleHandler
  {
    [Inject]
    private LocaleManager localeManager;
    [SerializeField]
    private Image toLocalize;
    [SerializeField]
    private Sprite norwegianSprite;
    [SerializeField]
    private Sprite finnishSprite;

    private void Start()
    {
      localeManager.RegisterLocaleHandler(this);
    }

    private void OnDestroy()
    {
      localeManager.UnregisterLocaleHandler(this);
    }

    public void OnLocaleSet(Glocale locale, Glocale localeUI)
    {
      if (string.Equals(localeUI.name, "fi-FI"))
      {
        toLocalize.sprite = finnishSprite;
      }
      else
      {
        toLocalize.sprite = norwegianSprite;
      }
    }
  }
}
