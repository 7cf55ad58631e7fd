/*
 * Pairs a locale with an asset bundle name; before serialization, it copies the locale's culture
 * name into a hidden name field, or "none" when no locale is set.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
  [System.Serializable]
  public class RemoteLocale : ISerializationCallbackReceiver
  {
    [HideInInspector]
    [SerializeField]
    string name;
    public Glocale locale;
    public string assetBundleName;

    public void OnAfterDeserialize()
    {
      // do nothing
    }

    public void OnBeforeSerialize()
    {
      name = locale ? locale.CultureName : "none";
    }
  }
}
