using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values fixed when the app is built: bundle id, custom URI scheme and other build prefs, the
/// version, the build number and the product id. They ship as Resources/BuildEnv.json.
/// </summary>
[Serializable]
public class BuildEnv
{
    [Serializable]
    public class Pref
    {
        public string key;
        public string value;
    }

    private static BuildEnv _instance;
    public static BuildEnv instance => _instance ?? (_instance = JsonUtility.FromJson<BuildEnv>(Resources.Load<TextAsset>("BuildEnv").text));

    [SerializeField] private List<Pref> prefs = new List<Pref>();
    [SerializeField] private string buildVersion;
    [SerializeField] private string buildNumber;
    [SerializeField] private string buildProductId;

    /// <summary>
    /// Null for a key the build did not set.
    /// </summary>
    public string GetPref(string key) => prefs.Find(p => p.key == key)?.value;

    public string GetBuildVersion() => buildVersion;

    /// <summary>
    /// The version followed by the build number, e.g. "2.5.1.123".
    /// </summary>
    public string GetFullVersionNumber() => buildVersion + "." + buildNumber;

    public string GetBuildProductId() => buildProductId;
}
