/*
 * Static helper that spawns one-shot or looping sounds from a Resources prefab and keeps a list of
 * the spawned sources so mute can reach them all. Every PlaySound overload goes through
 * CreateSound, which sets the clip, an auto-destroy timer and the current mute state. The
 * overloads differ only in how the clip is found and where the sound object is placed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SoundMgr
{
    #region Private
    /// <summary>
    /// Loaded on first use by GetSoundBase and reused for every sound.
    /// </summary>
    private static GameObject m_PrefabSound = null;
    /// <summary>
    /// Live sources; entries leave through the auto-destroy callback or are pruned by Mute once
    /// destroyed.
    /// </summary>
    private static List<AudioSource> m_LSounds = new List<AudioSource>();
    private static bool m_IsMute = false;
    #endregion //Private


    #region Properties
    public static bool IsMute
    {
        get
        {
            return m_IsMute;
        }
    }
    #endregion //Properties


    #region Methods
    private static GameObject GetSoundBase()
    {
        if (m_PrefabSound == null)
        {
            m_PrefabSound = Resources.Load<GameObject>("Prefab/Sound");
        }
        return m_PrefabSound;
    }
    /// <summary>
    /// Acts only on a change. Destroyed sources compare equal to null in Unity, so they are
    /// removed, and i steps back so the entry shifted into slot i is still checked.
    /// </summary>
    public static void Mute(bool _value)
    {
        if (_value != m_IsMute)
        {
            m_IsMute = _value;
            for (int i = 0; i < m_LSounds.Count; i++)
            {
                if (m_LSounds[i] == null)
                {
                    m_LSounds.RemoveAt(i);
                    i--;
                }
                else
                {
                    m_LSounds[i].mute = m_IsMute;
                }
            }
        }
    }
    /// <summary>
    /// The prefab must carry an AudioSource and a TimedAutodestroy. One-shot sounds get a timer of
    /// 1.2 times the clip length, so a 5-second clip gets 6. Looping sounds have the timer disabled
    /// and stay until destroyed elsewhere.
    /// </summary>
    private static GameObject CreateSound(AudioClip _sound, float _volume = 0.4f, bool _loop = false)
    {
        GameObject s = GameObject.Instantiate<GameObject>(GetSoundBase());
        AudioSource SndSource = s.GetComponent<AudioSource>();
        TimedAutodestroy tmd = s.GetComponent<TimedAutodestroy>();
        SndSource.clip = _sound;
        tmd.m_Duration = _sound.length * 1.2f;
        tmd.m_OnDestroy += () => { m_LSounds.Remove(SndSource); };
        if (_loop)
        {
            tmd.enabled = false;
        }
        s.name = "Sound : " + _sound.name;
        SndSource.Play();
        SndSource.volume = _volume;
        SndSource.loop = _loop;
        m_LSounds.Add(SndSource);
        SndSource.mute = m_IsMute;
        return s;
    }
    public static AudioSource PlaySound(string _sound, Vector3 _position, float _volume = 0.4f, bool _loop = false)
    {
        // A clip missing from Resources is logged and null is returned instead of a sound.
        AudioClip clip = Resources.Load<AudioClip>(_sound);
        if (clip != null)
        {
            GameObject s = CreateSound(clip, _volume, _loop);
            s.transform.position = _position;
            return s.GetComponent<AudioSource>();
        }
        else
        {
            Debug.Log(_sound + " : does not exist");
            return null;
        }
    }
    public static AudioSource PlaySound(string _sound, GameObject _Parent, float _volume = 0.4f, bool _loop = false)
    {
        AudioClip clip = Resources.Load<AudioClip>(_sound);
        if (clip != null)
        {
            GameObject s = CreateSound(clip, _volume, _loop);
            // The sound follows the parent, sitting at its origin.
            s.transform.parent = _Parent.transform;
            s.transform.localPosition = Vector3.zero;
            return s.GetComponent<AudioSource>();
        }
        else
        {
            Debug.Log(_sound + " : does not exist");
            return null;
        }
    }
    public static AudioSource PlaySound(AudioClip _sound, Vector3 _position, float _volume = 0.4f, bool _loop = false)
    {
        GameObject s = CreateSound(_sound, _volume, _loop);
        s.transform.position = _position;
        return s.GetComponent<AudioSource>();
    }
    public static AudioSource PlaySound(AudioClip _sound, GameObject _Parent, float _volume = 0.4f, bool _loop = false)
    {
        GameObject s = CreateSound(_sound, _volume, _loop);
        s.transform.parent = _Parent.transform;
        s.transform.localPosition = Vector3.zero;
        return s.GetComponent<AudioSource>();
    }
    public static AudioSource PlaySoundOnCam(AudioClip _sound, float _volume = 0.4f, bool _loop = false)
    {
        // Camera.main must exist; the sound is parented to it so it follows the camera.
        GameObject parent = Camera.main.gameObject;
        return PlaySound(_sound, parent,_volume,_loop);
    }
    public static AudioSource PlaySoundOnCam(string _sound, float _volume = 0.4f, bool _loop = false)
    {
        AudioClip clip = Resources.Load<AudioClip>(_sound);
        if (clip != null)
        {
            GameObject parent = Camera.main.gameObject;
            return PlaySound(clip, parent, _volume, _loop);
        }
        else
        {
            Debug.Log(_sound + " : does not exist");
            return null;
        }
    }
    #endregion //Methods
}
