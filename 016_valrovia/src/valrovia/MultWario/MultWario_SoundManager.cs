/*
 * Plays audio through a static, index-addressed list of AudioSource channels, plus sources
 * attached to arbitrary target objects. Awake publishes the serialized clip set through Sources,
 * and Start adds the AudioSources under this object as the first channels and stores its transform
 * as the parent for channels made later. Callers use only the static methods. An active-scene
 * change empties the list and the parent, and PlayASound then rebuilds channels on demand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VALROVIA.MultWario
{
    public class MultWario_SoundManager : MonoBehaviour
    {
        [SerializeField] private MultWario_SoundSources soundSource;
        public static MultWario_SoundSources Sources;

        private static Transform myTransform;
        /// <summary>
        /// Static and created once, so it outlives scenes; Start appends to it, and only the
        /// scene-change handler empties it.
        /// </summary>
        private static List<AudioSource> MyAudioSources = new List<AudioSource>();

        void Awake()
        {
            Sources = this.soundSource;
        }
        void Start()
        {
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
            MyAudioSources.AddRange(GetComponentsInChildren<AudioSource>().ToList());

            myTransform = transform;
        }

        private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
        {
            MyAudioSources.Clear();
            myTransform = null;
        }

        /// <summary>Sound categories, each played on its own channel.</summary>
        public enum Categories { SFX = 0 }

        /// <summary>
        /// The category's numeric value is used directly as the channel index, so SFX plays on
        /// channel 0.
        /// </summary>
        public static void PlayASound(Categories category, AudioClip audio = null) => PlayASound((int)category, audio);

        public static void PlayASound(int index, AudioClip audio = null, float? volume = null, bool checkIsPlaying = false, bool? loop = null)
        {
            // Grows the list until the index exists. With 2 channels and index 4, the loop runs
            // for item 1, 2 and 3, adds three sources, and the count becomes 5. With no parent
            // stored, new sources are created at the scene root.
            if (index > MyAudioSources.Count - 1)
            {
                for (int item = MyAudioSources.Count - 1; item < index; item++)
                {
                    GameObject obj = new GameObject("sound" + MyAudioSources.Count);
                    obj.AddComponent<AudioSource>();
                    obj.transform.SetParent(myTransform);
                    obj.transform.localPosition = Vector3.zero;
                    MyAudioSources.Add(obj.GetComponent<AudioSource>());
                }
            }

            PlayAudioSource(MyAudioSources[index], audio, volume, checkIsPlaying, loop);
        }

        /// <summary>
        /// Returns null for a channel not yet created, so callers can tell unknown from stopped.
        /// </summary>
        public static bool? IsSoundPlaying(int index)
        {
            if (index > MyAudioSources.Count - 1) { return null; }
            return MyAudioSources[index].isPlaying;
        }

        public static void StopASound(int index)
        {
            if (index > MyAudioSources.Count - 1) { return; }

            MyAudioSources[index].Stop();
        }

        /// <summary>
        /// Pitch is set on the channel itself, so it also applies to later sounds on that channel
        /// until changed.
        /// </summary>
        public static void ChangeSoundSpeed(int index, float speed, AudioClip audio = null)
        {
            if (index > MyAudioSources.Count - 1) { return; }

            if (audio != null)
            {
                PlayASound(index, audio);
            }

            MyAudioSources[index].pitch = speed;
        }

        public static void PlaySoundInTarget(GameObject target, AudioClip audio = null, float? volume = null, bool checkIsPlaying = false, bool? loop = null)
        {
            if (target.GetComponent<AudioSource>() == null)
            {
                target.AddComponent<AudioSource>();
            }
            PlayAudioSource(target.GetComponent<AudioSource>(), audio, volume, checkIsPlaying, loop);
        }

        public static void StopSoundInTarget(GameObject target)
        {
            if (target.GetComponent<AudioSource>() == null) { return; }
            target.GetComponent<AudioSource>().Stop();
        }

        /// <summary>
        /// Volume, clip and loop change only when supplied, so omitted arguments keep earlier
        /// settings. With checkIsPlaying, a running sound continues untouched; otherwise playback
        /// restarts from the start.
        /// </summary>
        private static void PlayAudioSource(AudioSource audioSource, AudioClip audio, float? volume, bool checkIsPlaying, bool? loop)
        {
            if (volume.HasValue)
            {
                audioSource.volume = volume.Value;
            }
            if (audio != null)
            {
                audioSource.clip = audio;
            }
            if (loop.HasValue)
            {
                audioSource.loop = loop.Value;
            }
            if (checkIsPlaying)
            {
                if (!audioSource.isPlaying)
                {
                    audioSource.Play();
                }
            }
            else
            {
                audioSource.Stop();
                audioSource.Play();
            }
        }
    }
}
