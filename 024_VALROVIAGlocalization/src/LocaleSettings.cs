/*
 * A ScriptableObject asset holding the default locale, the default UI locale, the management
 * policy, the bundled locales and the remote locales. It is created through the Assets create
 * menu, and DownloadableLocales yields the locale of each remote entry in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Glocalization
{
  [CreateAssetMenu(fileName = "LocaleSettings", menuName = "TalreLin/Glocalization/Create LocaleSettings")]
  public class LocaleSettings : ScriptableObject
  {
    [SerializeField]
    Glocale defaultLocale;

    [SerializeField]
    Glocale defaultLocaleUI;

    [SerializeField]
    LocaleManagementPolicy localeManagementPolicy;

    [SerializeField]
    List<Glocale> locales;

    [SerializeField]
    List<RemoteLocale> remoteLocales;

    public Glocale DefaultLocale { get { return defaultLocale; } }
    public Glocale DefaultLocaleUI { get { return defaultLocaleUI; } }
    public List<Glocale> Locales { get { return locales; } }

    /// <summary>
    /// This walks remoteLocales afresh on each enumeration, so later edits to the list show up, and
    /// an entry with no locale yields null.
    /// </summary>
    public IEnumerable<Glocale> DownloadableLocales
    {
      get
      {
        foreach (var remoteLocale in remoteLocales)
        {
          yield return remoteLocale.locale;
        }
      }
    }

    public IEnumerable<RemoteLocale> RemoteLocales { get { return remoteLocales; } }
    public LocaleManagementPolicy LocaleManagementPolicy { get { return localeManagementPolicy; } }
  }
}
