/*
 * Plays the GameObject's AudioSource whenever its Button is clicked. If no AudioSource is present
 * at Start, no listener is added.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MenuButtonBase : MonoBehaviour
{
    private AudioSource audioSource;
    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            GetComponent<Button>().onClick.AddListener(OnClickPlaySound);
        }
    }

    private void OnClickPlaySound()
    {
        audioSource.Play();
    }
}
