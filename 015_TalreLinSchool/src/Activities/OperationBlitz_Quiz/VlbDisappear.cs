/*
 * Animates GameObjects appearing or disappearing with a glow outline, a fade and a scale change,
 * while extra objects flash to the glow color in step. Play picks the first or last N sub-children
 * of a ValuableBase, and PlayList takes an explicit list. Both reset through InitPlay and queue
 * one action on the shared ActionMgr, which Awake starts and Update ticks every frame. Each action
 * runs the per-object sequences in parallel and then calls Stop. Stop clears the manager,
 * reactivates the valuable's sub-children and the extra objects, and clears IsHighlighting.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.OperationBlitz_Quiz
{
  public class VlbDisappear : MonoBehaviour
  {
    #region Variables

    /// <summary>
    /// Shared by every call; Stop clears it, so starting a new effect cancels any running one.
    /// </summary>
    protected ActionMgr m_ActMgr = new ActionMgr();
    private ValuableBase m_Vlb;
    /// <summary>
    /// Extra objects tinted alongside the main ones; reset on each Play or PlayList call.
    /// </summary>
    public List<GameObject> m_LGOther = new List<GameObject>();

    [SerializeField]
    private Color glowColor = Color.red;

    [SerializeField]
    private float glowEdgeSize = 0.07f;

    [SerializeField]
    private Shader glowingShader;

    /// <summary>
    /// Durations in seconds at speed 1; each is divided by the caller's speed, so a speed of 2
    /// halves them.
    /// </summary>
    private const float glowExpendingTime = 0.8f;
    private const float disappearinTime = 1.0f;
    private const float shrinkingTime = 1.5f;

    /// <summary>
    /// True from InitPlay until Stop runs, including the Stop queued at the end of each animation.
    /// </summary>
    public bool IsHighlighting { get; private set; }

    #endregion Variables

    #region Public and private methods

    private void Awake()
    {
      IsHighlighting = false;
      m_ActMgr.Start();
    }

    private void Update()
    {
      m_ActMgr.Update();
    }

    /// <summary>
    /// To remove and clean state of effect on Vlb
    /// </summary>
    public void Stop()
    {
      // Only reactivates objects; materials, colors and scales changed by the animations are not
      // restored. When m_Vlb is null, as after PlayList, nothing is reactivated.
      m_ActMgr.Clear();
      if (m_Vlb != null)
      {
        AllChildVisible(m_Vlb);
      }
      IsHighlighting = false;
    }

    /// <summary>
    /// Play the effect
    /// </summary>
    /// <param name="_vlb">the Vlb where the effect will be display</param>
    /// <param name="_nbr">the number of circle affected by the effect</param>
    /// <param name="appear">true to make circle appear or false to disappear</param>
    /// <param name="_first">to specify if we start with the first or the last circle</param>
    /// <param name="_speed">to change the animation speed</param>
    /// <param name="_others">to add foreground character to the effect</param>
    public void Play(ValuableBase _vlb, int _nbr, bool appear, bool _first = true, float _speed = 1f, params GameObject[] _others)
    {
      InitPlay(_vlb);
      // Added after InitPlay, because InitPlay clears this list.
      m_LGOther.AddRange(_others.ToList());

      List<GameObject> LGo = _vlb.GetSubChilds();
      List<GameObject> LGfinal = new List<GameObject>();
      LGo.Clean();
      m_LGOther.Clean();
      // Clamped to the child count: asking for 10 with 5 children animates all 5, and a negative
      // count animates none.
      int nbr = Mathf.Clamp(_nbr, 0, LGo.Count);
      if (_first)
      {
        LGfinal.AddRange(LGo.Take(nbr));
      }
      else
      {
        // Takes the last nbr children in reverse: with 5 children and nbr 2, indices 4 then 3.
        LGfinal.AddRange(LGo.Skip(LGo.Count - nbr).Take(nbr).Reverse());
      }

      m_ActMgr.Add(appear ? Appear(LGfinal, _speed) : Disappear(LGfinal, _speed));
    }

    /// <summary>
    /// Stops any running effect first, which reactivates the previously played valuable's objects
    /// before m_Vlb is replaced.
    /// </summary>
    private void InitPlay(ValuableBase _vlb)
    {
      Stop();
      IsHighlighting = true;
      m_LGOther.Clear();
      m_Vlb = _vlb;
    }

    /// <summary>
    /// Play the effect
    /// </summary>
    /// <param name="_diff">list of object to execute the effect</param>
    /// <param name="appear">true to make circle appear or false to disappear</param>
    /// <param name="_speed">to change the animation speed</param>
    /// <param name="_others">to add foreground character to the effect</param>
    public void PlayList(List<GameObject> _diff, bool appear, float _speed = 1f, params GameObject[] _others)
    {
      InitPlay(null);
      m_LGOther.Clear();
      m_LGOther.AddRange(_others.ToList());
      // Copied so Clean works on a copy instead of the caller's list.
      List<GameObject> diff = new List<GameObject>(_diff);
      diff.Clean();
      m_LGOther.Clean();
      diff.Clean();

      m_ActMgr.Add(appear ? Appear(diff, _speed) : Disappear(diff, _speed));
    }

    private void AllChildVisible(ValuableBase _vlb)
    {
      List<GameObject> LGo = _vlb.GetSubChilds();
      m_LGOther.Clean();
      // The extra objects are appended before reactivation, so they are re-enabled as well.
      LGo.AddRange(m_LGOther);
      for (int i = 0; i < LGo.Count; i++)
      {
        LGo[i].SetActive(true);
      }
    }

    private ActionBase Disappear(List<GameObject> LGo, float _speed)
    {
      ActionSerie actions = new ActionSerie();

      ActionParallel parallel = new ActionParallel();

      for (int i = 0; i < LGo.Count; i++)
      {
        GameObject GO = LGo[i];
        if (GO != null)
        {
          // GetComponentInChildren also checks the object itself. From here GO is the renderer's
          // object, so scale changes apply to that object, which may not be the listed one.
          Renderer render = GO.GetComponentInChildren<Renderer>();
          GO = render.gameObject;
          Texture mainText = render.material.mainTexture;
          Color previousColor = render.material.HasProperty("_Color") ? render.material.color : Color.white;
          // The renderer's material is replaced by a new glowing-shader material. It keeps the
          // texture and the color (white when there is no _Color), and its outline starts at zero.
          Material mat = new Material(glowingShader);
          mat.mainTexture = mainText;

          mat.color = previousColor;
          mat.SetVector("_Scale", GO.transform.localScale);

          mat.SetFloat("_OutlineWidth", 0);
          mat.SetColor("_OutlineColor", glowColor);
          render.material = mat;

          // Each object runs in series: the outline grows to glowEdgeSize in 0.8 s, alpha fades
          // from 1 to 0 in 1.0 s, then scale shrinks to zero in 1.5 s. That is 3.3 s in all at
          // speed 1, every step with ElasticOut easing.
          ActionInterpolate glowExpense = new ActionInterpolate(Ease.ElasticOut, 0, glowEdgeSize, glowExpendingTime / _speed, null);
          glowExpense.m_UpdateValue += () => { mat.SetFloat("_OutlineWidth", glowExpense.GetValue()); };
          ActionInterpolate disappear = new ActionInterpolate(Ease.ElasticOut, 1, 0, disappearinTime / _speed, null);
          disappear.m_UpdateValue += () => { Color c = mat.color; c.a = disappear.GetValue(); mat.color = c; };
          Vector3 size = GO.transform.localScale;
          ActionInterpolate shrink = new ActionInterpolate(Ease.ElasticOut, 1, 0, shrinkingTime / _speed, null);
          shrink.m_UpdateValue += () => { GO.transform.localScale = size * shrink.GetValue(); };

          ActionSerie AS = new ActionSerie();
          AS.AddAction(glowExpense);
          AS.AddAction(disappear);
          AS.AddAction(shrink);
          parallel.AddAction(AS);
        }
      }

      for (int i = 0; i < m_LGOther.Count; i++)
      {
        GameObject GO = m_LGOther[i];
        if (GO != null)
        {
          Renderer render = GO.GetComponent<Renderer>();
          if (!render)
          {
            // This looks on GO's own children.
            render = GO.GetComponentInChildren<Renderer>();
            GO = render.gameObject;
          }
          Material mat = render.material;
          Color previousColor = mat.color;
          // Extra objects keep their own material and match the same 0.8 + 1.0 + 1.5 s timing.
          // They tint to glowColor, hold, then return to the color captured here.
          ActionInterpolateColor glowExpenseEquivalent = new ActionInterpolateColor(Ease.ElasticOut, previousColor, glowColor, glowExpendingTime / _speed, null);
          glowExpenseEquivalent.m_UpdateValue += () => { mat.color = glowExpenseEquivalent.GetValue(); };
          ActionInterpolateColor shrinkEquivalent = new ActionInterpolateColor(Ease.ElasticOut, glowColor, previousColor, shrinkingTime / _speed, null);
          shrinkEquivalent.m_UpdateValue += () => { mat.color = shrinkEquivalent.GetValue(); };

          ActionSerie AS = new ActionSerie();
          AS.AddAction(glowExpenseEquivalent);
          AS.AddAction(new ActionWait(disappearinTime / _speed));
          AS.AddAction(shrinkEquivalent);
          parallel.AddAction(AS);
        }
      }

      // Stop is queued after the parallel group, so it runs as the final step of the sequence.
      actions.AddAction(parallel);

      actions.AddAction(Stop);
      return actions;
    }

    private ActionBase Appear(List<GameObject> LGo, float _speed)
    {
      ActionSerie actions = new ActionSerie();

      ActionParallel parallel = new ActionParallel();

      for (int i = 0; i < LGo.Count; i++)
      {
        GameObject GO = LGo[i];
        if (GO != null)
        {
          Renderer render = GO.GetComponentInChildren<Renderer>();
          GO = render.gameObject;
          Texture mainText = render.material.mainTexture;
          Color previousColor = render.material.HasProperty("_Color") ? render.material.color : Color.white;
          Material mat = new Material(glowingShader);
          mat.mainTexture = mainText;
          // Starts fully transparent with the outline at full width. This reverses Disappear: grow
          // for 1.5 s, fade in for 1.0 s, then shrink the outline for 0.8 s.
          Color c = previousColor;
          c.a = 0;
          mat.color = c;
          mat.SetVector("_Scale", GO.transform.localScale);

          mat.SetFloat("_OutlineWidth", glowEdgeSize);
          mat.SetColor("_OutlineColor", glowColor);
          render.material = mat;
          // Grow multiplies the scale captured here, so the object must already be at its intended
          // full scale when Appear builds the action.
          Vector3 size = GO.transform.localScale;
          ActionInterpolate grow = new ActionInterpolate(Ease.ElasticOut, 0, 1, shrinkingTime / _speed, null);
          grow.m_UpdateValue += () => { GO.transform.localScale = size * grow.GetValue(); };
          ActionInterpolate appear = new ActionInterpolate(Ease.ElasticOut, 0, 1, disappearinTime / _speed, null);
          appear.m_UpdateValue += () => { Color d = mat.color; d.a = appear.GetValue(); mat.color = d; };
          ActionInterpolate glowDisappear = new ActionInterpolate(Ease.ElasticOut, glowEdgeSize, 0, glowExpendingTime / _speed, null);
          glowDisappear.m_UpdateValue += () => { mat.SetFloat("_OutlineWidth", glowDisappear.GetValue()); };

          ActionSerie AS = new ActionSerie();
          AS.AddAction(grow);
          AS.AddAction(appear);
          AS.AddAction(glowDisappear);
          parallel.AddAction(AS);
        }
      }

      for (int i = 0; i < m_LGOther.Count; i++)
      {
        GameObject GO = m_LGOther[i];
        if (GO != null)
        {
          Renderer render = GO.GetComponent<Renderer>();
          if (!render)
          {
            render = GO.GetComponentInChildren<Renderer>();
            GO = render.gameObject;
          }
          Material mat = render.material;
          Color previousColor = mat.color;
          // Extra objects get the same tint, hold and return as in Disappear.
          ActionInterpolateColor glowExpenseEquivalent = new ActionInterpolateColor(Ease.ElasticOut, previousColor, glowColor, glowExpendingTime / _speed, null);
          glowExpenseEquivalent.m_UpdateValue += () => { mat.color = glowExpenseEquivalent.GetValue(); };
          ActionInterpolateColor shrinkEquivalent = new ActionInterpolateColor(Ease.ElasticOut, glowColor, previousColor, shrinkingTime / _speed, null);
          shrinkEquivalent.m_UpdateValue += () => { mat.color = shrinkEquivalent.GetValue(); };

          ActionSerie AS = new ActionSerie();
          AS.AddAction(glowExpenseEquivalent);
          AS.AddAction(new ActionWait(disappearinTime / _speed));
          AS.AddAction(shrinkEquivalent);
          parallel.AddAction(AS);
        }
      }

      actions.AddAction(parallel);

      actions.AddAction(Stop);
      return actions;
    }

    #endregion Public and private methods
  }
}
