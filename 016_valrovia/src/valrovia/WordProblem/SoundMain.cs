/*
 * Plays clips on the object's own AudioSource, assigning the clip on each call, which restarts
 * that source. Click uses a separate serialized source so clicks do not cut those clips off.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public class SoundMain : MonoBehaviour
    {
        public AudioClip linkClip;
        public AudioClip applyClip;

        AudioSource audioSource;

        [SerializeField]
        AudioSource clickAudio;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void Play(AudioClip clip)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }

        public void Click()
        {
            clickAudio.Play();
        }
    }
}
