/*
 * Animates a sprite sheet on a material by setting the main texture's scale and offset so that
 * only one cell shows. PlayAnim replaces any running animation with a series that, for each frame
 * index, picks a cell and then waits _time seconds, looping if asked. m_ActMgr is started in Awake
 * and advanced in Update. Frame indices address columns of the top row only.
 */
using System;
using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
    public Vector2 m_CurrentImg = Vector2.zero;
    /// <summary>
    /// Size of one cell in texture pixels, since SetImg divides it by the texture's pixel size.
    /// </summary>
    public Vector2 m_Size;
    public Renderer m_Rnd;
    private ActionMgr m_ActMgr = new ActionMgr();
    public float m_CropFactor = 0.98f;

    void Awake()
    {
        m_ActMgr.Start();
    }

    void Update()
    {
        m_ActMgr.Update();
    }

    public void PlayAnim(float _time, bool _loop, params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(_time, _loop,  _frames));
    }

    public void PlayAnim(float _time, params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(_time, false, _frames));
    }

    public void PlayAnim(params int[] _frames)
    {
        m_ActMgr.Clear();
        m_ActMgr.Add(ComputeActAnim(0.2f, false, _frames));
    }

    public ActionBase ComputeActAnim(float _time, bool _loop, params int[] _frames)
    {
        ActionSerie l_ActSerie = new ActionSerie();
        l_ActSerie.m_IsLooping = _loop;
        for (int i = 0; i < _frames.Length; i++)
        {
            int cur = _frames[i];
            ActionDelegate l_ActSet = new ActionDelegate();
            // cur is copied inside the loop so each delegate shows its own frame.
            l_ActSet.StartActionEvent += () => SetImg(new Vector2(cur, 0));
            l_ActSerie.AddAction(l_ActSet);
            l_ActSerie.AddAction(new ActionWait(_time));
        }
        return l_ActSerie;
    }

    public void SetImg(Vector2 _idx)
    {
        Vector2 l_Pos = _idx;
        // (-1, -1) means no cell and leaves the material untouched.
        if (l_Pos != new Vector2(-1, -1))
        {
            l_Pos.x *= m_Size.x;
            l_Pos.y *= m_Size.y;

            Rect l_Rect = new Rect(l_Pos.x, l_Pos.y, m_Size.x, m_Size.y);
            
            l_Rect = VALROVIA.Core.Math.RectUtil.ZoomRect(l_Rect, m_CropFactor);

            Texture2D l_Tex = m_Rnd.GetMat().mainTexture as Texture2D;
            Vector2 l_Scale = new Vector2(l_Rect.width/ l_Tex.width, l_Rect.height / l_Tex.height);
            // UV origin is bottom-left, so rows are counted down from the top. Example, ignoring
            // the crop: a 256-pixel-high texture with 64-pixel cells gives row 0 a scale of 0.25
            // and a y offset of 0.75.
            Vector2 l_Offset = new Vector2(l_Rect.x/ l_Tex.width, ( 1f - l_Scale.y) - l_Rect.y / l_Tex.height);

                m_Rnd.GetMat().mainTextureScale = l_Scale;
                m_Rnd.GetMat().mainTextureOffset = l_Offset;
        }
    }
}
