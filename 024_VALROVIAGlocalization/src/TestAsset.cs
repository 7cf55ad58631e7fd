/*
 * Asset holding clips two ways: weak references resolved from a path on demand, and direct clip
 * references.
 */
using UnityEngine;
using VALROVIA;

[CreateAssetMenu(fileName = "TestAsset", menuName = "TalreLin/Glocalization/Create TestAsset", order = 100)]
public class TestAsset : ScriptableObject
{
    public System.Collections.Generic.List<AudioClipWeakReference> weaks;

    public System.Collections.Generic.List<AudioClip> strongs;
}
