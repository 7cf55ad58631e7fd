/*
 * Public methods that take no argument or one AudioClip argument, usable as animation-event
 * targets, which play child particle effects, destroy the object, or play a clip on an AudioSource
 * created on first use.
 */
using UnityEngine;

namespace VALROVIA.MultWario
{
    public class MyAnimeEvent : MonoBehaviour
    {
        private ParticleSystem[] myFxs;

        void Awake()
        {
            // Collected once, and including this object, so particle systems added later are not
            // played.
            myFxs = transform.GetComponentsInChildren<ParticleSystem>();
        }
        public void AnimeEvt_ShowFx()
        {
            if (myFxs == null) { return; }

            foreach (var item in myFxs)
            {
                item.Play();
            }
        }

        public void Evt_DestroyObj()
        {
            Destroy(gameObject);
        }

        public void Evt_PlaySoundInTarget(AudioClip audio)
        {
            AudioSource myAudioSource = gameObject.GetComponent<AudioSource>();
            if (myAudioSource == null)
            {
                myAudioSource = gameObject.AddComponent<AudioSource>();
            }
            // A null clip is still assigned, which clears the previous clip and plays nothing.
            myAudioSource.clip = audio;
            if (myAudioSource.clip != null)
            {
                myAudioSource.Play();
            }
        }
    }
}
