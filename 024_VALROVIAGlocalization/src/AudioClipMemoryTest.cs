/*
 * Plays clips from a TestAsset, either loaded on demand through a weak reference (index i) or held
 * directly (index j), and unloads unreferenced assets on request.
 */
using UnityEngine;

public class AudioClipMemoryTest : MonoBehaviour
{
    public AudioSource audioSource;

    public TestAsset test;

    public int i;

    public int j;

    public void PlayWeak()
    {
        audioSource.clip = test.weaks[i].Resource;
        audioSource.Play();
    }

    public void PlayStrong()
    {
        audioSource.clip = test.strongs[j];
        audioSource.Play();
    }

    public void Clean()
    {
        Resources.UnloadUnusedAssets();
    }
}
