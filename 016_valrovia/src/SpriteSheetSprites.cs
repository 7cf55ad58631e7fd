/*
 * Animates a SpriteRenderer by swapping in sprites from m_LTex. PlayAnim clears the running
 * animation, then queues a series that sets each listed index and waits _time seconds, loops if
 * asked, and appends _actEnd after the last wait. Stop cancels the series, removes the sprite and
 * sets m_CurrentImg to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteSheetSprites : MonoBehaviour
{
    public SpriteRenderer m_Rnd;
    public int m_CurrentImg;
    private ActionMgr m_ActMgr = new ActionMgr();
    [SerializeField]
    private List<Sprite> m_LTex = new List<Sprite>();
    public float m_SclFct = 1f;

    void Awake()
    {
        m_ActMgr.Start();
    }

    void Update()
    {
        m_ActMgr.Update();
    }

    public void PlayAnim(float _time, bool _loop, Action _actEnd = null, params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(_time, _loop, _actEnd, _frames));
    }

    public void PlayAnim(float _time, Action _actEnd = null, params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(_time, false, _actEnd, _frames));
    }

    public void PlayAnim(Action _actEnd = null, params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(0.2f, false, _actEnd, _frames));
    }

    public ActionBase ComputeActAnim(float _time, bool _loop, Action _actEnd = null, params int[] _frames)
    {
        ActionSerie l_ActSerie = new ActionSerie();
        l_ActSerie.m_IsLooping = _loop;
        for (int i = 0; i < _frames.Length; i++)
        {
            // Copied per iteration so each delegate keeps its own index.
            int cur = _frames[i];
            ActionDelegate l_ActSet = new ActionDelegate();
            l_ActSet.StartActionEvent += () => SetImg(cur);
            l_ActSerie.AddAction(l_ActSet);
            l_ActSerie.AddAction(new ActionWait(_time));
        }
        if (_actEnd != null)
            l_ActSerie.AddAction(_actEnd);
        return l_ActSerie;
    }

    public void SetImg(int _idx)
    {
        // An index outside m_LTex throws; m_Rnd must be assigned.
        Sprite l_Tex = m_LTex[_idx];
        m_Rnd.sprite = l_Tex;
        m_CurrentImg = _idx;

    }
    public void SetLTex(List<Sprite> _lTex)
    {
        m_LTex.Clear();
        // Copies the items, so later changes to the caller's list have no effect.
        m_LTex.AddRange(_lTex);
    }

    public void Stop()
    {
        m_ActMgr.Clear();
        m_Rnd.sprite = null;
        m_CurrentImg = -1;
    }
}
