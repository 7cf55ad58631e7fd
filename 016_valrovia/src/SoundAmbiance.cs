/*
 * Plays a looping ambient clip that survives scene loads and crossfades with earlier ambiences. On
 * Start it plays the clip on the main camera at zero volume and moves the source under itself. It
 * then tells every other SoundAmbiance to fade out and fades its own clip in. The fades are
 * actions run by m_ActMgr, which Update advances each frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Math;


public class SoundAmbiance : MonoBehaviour
{
    #region Private
    [SerializeField] private AudioClip m_Sound;
    [SerializeField] private float m_Volume;
    private AudioSource m_Source;
    private ActionMgr m_ActMgr = new ActionMgr();
    private bool m_FadingOut;
    void Start()
    {
        m_ActMgr.Start();
        // Starting at volume 0 lets FadeIn ramp up to m_Volume.
        m_Source =  SoundMgr.PlaySoundOnCam(m_Sound, 0.0f, true);
        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(m_Source.gameObject);
        m_Source.gameObject.transform.parent = transform;
        Init();
    }
    private void Init()
    {
        List<SoundAmbiance> l = FindObjectsOfType<SoundAmbiance>().ToList();
        l.Remove(this);
        for (int i = 0; i < l.Count; i++)
        {
            l[i].FadeOut();
        }
        FadeIn();
    }
    void Update()
    {
        m_ActMgr.Update();
    }
    private void FadeIn()
    {
        m_ActMgr.Add(FadeIn_LL());
    }
    private void FadeOut()
    {
        if (m_FadingOut)
        {
            return;
        }
        m_FadingOut = true;
        m_ActMgr.Add(FadeOut_LL());
    }
    private ActionBase FadeIn_LL()
    {
        ActionSerie acts = new ActionSerie();
        ActionInterpolate ActInt = new ActionInterpolate(Ease.Linear, 0.0f, m_Volume, 2.0f);
        ActInt.m_UpdateValue += () =>
        {
            m_Source.volume = ActInt.GetValue();
        };
        acts.AddAction(ActInt);
        return acts;
    }
    /// <summary>
    /// Fades from the volume at the moment the fade-out is queued down to 0 over 2.0. It then
    /// destroys the source component and this object, which carries the source object as a child.
    /// </summary>
    private ActionBase FadeOut_LL()
    {
        ActionSerie acts = new ActionSerie();
        ActionInterpolate ActInt = new ActionInterpolate(Ease.Linear, m_Source.volume, 0.0f, 2.0f);
        ActInt.m_UpdateValue += () =>
        {
            m_Source.volume = ActInt.GetValue();
        };
        ActionDelegate ActDelg= new ActionDelegate();
        ActDelg.StartActionEvent += ()=>
        {
            Destroy(m_Source);
            Destroy(this.gameObject);
        };
        acts.AddAction(ActInt);
        acts.AddAction(ActDelg);
        return acts;
    }
    #endregion //Private
}
