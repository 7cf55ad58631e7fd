/*
 * Subtracts a dropped valuable from the number line, one unit per step. AddToPipe takes the
 * valuable, parents it under m_RootVlb and stores its worth in m_CurrentValue. It then queues on
 * m_ActMgr a serie that scales the valuable to one and runs one of three removal sequences: laser,
 * plain or smart. Each sequence fires the start-filling callbacks and shrinks the line one slot
 * per step through ActRemove_LL or ActLaserRemove_LL. It then destroys the valuable, clears
 * m_CurrentV, hides the pipe and fires the end-filling callbacks. The smart sequence halts at tens
 * until Next() is called.
 */
using TalreLin.School.Core.Tools.NbrLine;
using TalreLin.School.Core.Valuables.Scripts;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.NumberLineD_Sandbox
{
  public class PipeNbrLineD_Remove : PipeNbrLineBase
  {
    /// <summary>
    /// pour simplement la vitesse.
    /// </summary>
    public float m_Speed                     = 1f;
    public bool  m_LaserMode                 = true;
    public GameObject m_Explosion;

    /// <summary>
    /// Unit count fixed in AddToPipe; the removal loops run that many steps and the closing step
    /// sets it back to 0.
    /// </summary>
    private int  m_CurrentValue;

    /// <summary>
    /// true is from right to left.
    /// </summary>
    public bool m_Reverse;
    /// <summary>
    /// Read only when m_LaserMode is false; it then adds a halt each time the count crosses a ten.
    /// </summary>
    public bool m_SmartMode;

    /// <summary>
    /// Raised by the smart pause step and lowered by Next(); the pause step reports it while it
    /// runs.
    /// </summary>
    public bool m_blocked;
    public void Next(){
      m_blocked = false;
    }

    public void SetPosition(int _v){
      SetPos_LL(_v);
    }

    // on prend en compte les produit dans le calcul.
    int GetValuableIntValue(){
      if(m_CurrentValuablesAggregate != null){
        return m_CurrentV.IntValue * m_CurrentValuablesAggregate.AggregateObjectsCount();
      }
      return m_CurrentV.IntValue;
    }


    protected override void AddToPipe(ValuableBase _vlb)
    {
      // One valuable at a time: it is refused while the pipe is hidden, while another is being
      // processed, or if it already has a parent.
      if(m_IsHide == false && m_CurrentV == null && _vlb.transform.parent == null){
        // activation
        base.AddToPipe(_vlb);
        _vlb.gameObject.ApplyAll( (Touchable bx) => { bx.enabled = false; });
        Hide(false);

        _vlb.transform.parent = m_RootVlb.gameObject.transform;
        _vlb.transform.localPosition = Vector3.zero;

        m_RootVlb.Compute();
        m_CurrentV = _vlb;
        m_CurrentValuablesAggregate = m_CurrentV.GetComponentInChildren<ValuablesAggregate>();

        m_CurrentValue = GetValuableIntValue();
        var act = new ActionSerie();
        act.AddAction( ActScaleVlb() );

        // remplissage en cours.
        m_NbrLine.m_IsFilling = true;
        if(m_LaserMode){
          act.AddAction( RemoveVlb_Laser());
        }
        else if(m_SmartMode == false){
          act.AddAction( RemoveVlb() );
        }
        else{
          act.AddAction( RemoveVlb_Smart() );
        }
        m_ActMgr.Add(act);
      }
    }

    ActionBase ActScaleVlb(){
      var act = new ActionSerie();
      // Tweens the scale to one in 0.35 s with a BackIn ease, re-running the root layout and
      // keeping the pipe shown on each update.
      var ActIntScl = new ActionInterpolateVec3(Ease.BackIn, m_CurrentV.transform.localScale, Vector3.one, 0.35f,null);
      ActIntScl.m_UpdateValue += () =>{
        m_CurrentV.transform.localScale = ActIntScl.GetValue();
        m_RootVlb.Compute();
        Hide(false);
      };
      act.AddAction(ActIntScl);
      return act;
    }

    ActionBase RemoveVlb_Smart(){
      // ajouter à la fin.
      var act = new ActionSerie();
      var act_Init = new ActionDelegate();
      // Read when the serie is built, so pauses and pipe positions count from the line value at
      // drop time.
      int StartValue = m_NbrLine.IntValue;
      act_Init.StartActionEvent += () => {
        if(m_OnStartFilling != null){m_OnStartFilling();}
        if(m_EvtStartFilling != null){m_EvtStartFilling.Invoke();}
      };
      act.AddAction(act_Init);
      for(int i = 0; i < m_CurrentValue; i++){
        // Index fixed at build time: with IntValue 15 and a worth of 3 the steps remove slots 14,
        // 13, 12; in reverse mode they remove 1, 2, 3.
        int IndexVlbToRemove = m_NbrLine.IntValue - (i+1);
        act.AddAction( new ActionWait(m_Speed));
        if(m_Reverse){
          IndexVlbToRemove = i + 1;
        }

        // On perd une unité de la valeur.
        int NewVlbV = GetValuableIntValue() - (i+1);
        var act_MinusOne = new ActionDelegate();
        act_MinusOne.StartActionEvent += () => {
          // si multiplicateur.
          if(m_CurrentValuablesAggregate != null){
            m_CurrentValuablesAggregate.LoseOne();
          }
          else{
            m_CurrentV.SetValue(NewVlbV, 1000);
          }
        };

        // destruction effective.
        int Idx = i + 1;
        var act_hide = new ActionDelegate();
        act_hide.StartActionEvent += () => {
          SetPos_LL(StartValue - Idx);
          m_blocked = true;
        };
        act_hide.DoActionEvent += () => {
          return m_blocked;
        };

        // Pauses when the count before this step is a multiple of ten, skipping the first step;
        // e.g. StartValue 23 with worth 5 pauses at i = 3, where 23 - 3 = 20, and moves the pipe
        // to 19.
        if( i != 0 && (StartValue - (i))%10 == 0){
          act.AddAction(act_hide);
        }

        act.AddAction(act_MinusOne);
        act.AddAction( ActRemove_LL(IndexVlbToRemove)  );
      }
      // Closing step: resets the count, destroys the valuable if still present, clears m_CurrentV
      // and the aggregate, hides the pipe and fires the end-filling callbacks.
      var act_S = new ActionDelegate();
      act_S.StartActionEvent += () => {
        m_CurrentValue = 0;
        if(m_CurrentV != null){
          Object.Destroy(m_CurrentV.gameObject);
        }
        m_CurrentV               = null;
        m_CurrentValuablesAggregate = null;
        Hide(true);
        if(m_OnEndFilling != null){m_OnEndFilling();}
        if(m_EvtEndFilling != null){m_EvtEndFilling.Invoke();}
      };
      act.AddAction(act_S);
      return act;
    }

    /// <summary>
    /// Same unit-by-unit removal as the smart version, with a wait of m_Speed before each step and
    /// no pauses at tens.
    /// </summary>
    ActionBase RemoveVlb(){
      var act = new ActionSerie();
      var act_Init = new ActionDelegate();
      act_Init.StartActionEvent += () => {
        if(m_OnStartFilling != null){m_OnStartFilling();}
        if(m_EvtStartFilling != null){m_EvtStartFilling.Invoke();}
      };
      act.AddAction(act_Init);
      for(int i = 0; i < m_CurrentValue; i++){
        int IndexVlbToRemove = m_NbrLine.IntValue - (i+1);
        act.AddAction( new ActionWait(m_Speed));
        if(m_Reverse){
          IndexVlbToRemove = i + 1;
        }

        // On perd une unité de la valeur.
        int NewVlbV = GetValuableIntValue() - (i+1);
        var act_MinusOne = new ActionDelegate();
        act_MinusOne.StartActionEvent += () => {
          // si multiplicateur.
          if(m_CurrentValuablesAggregate != null){
            m_CurrentValuablesAggregate.LoseOne();
          }
          else{
            m_CurrentV.SetValue(NewVlbV, 1000f);
          }
        };

        // destruction effective.
        act.AddAction(act_MinusOne);
        act.AddAction( ActRemove_LL(IndexVlbToRemove)  );
      }
      var act_Stop = new ActionDelegate();
      act_Stop.StartActionEvent += () => {
        m_CurrentValue = 0;
        if(m_CurrentV != null){
          Object.Destroy(m_CurrentV.gameObject);
        }
        m_CurrentV      = null;
        Hide(true);
        if(m_OnEndFilling != null){m_OnEndFilling();}
        if(m_EvtEndFilling != null){m_EvtEndFilling.Invoke();}
      };
      act.AddAction(act_Stop);
      return act;
    }


    /// <summary>
    /// Laser variant: all lasers appear at once at the start, then each step plays one laser's
    /// vanishing animation, waits m_Speed and removes one slot.
    /// </summary>
    ActionBase RemoveVlb_Laser(){
      var act = new ActionSerie();
      var act_Init = new ActionDelegate();
      act_Init.StartActionEvent += () => {
        if(m_OnStartFilling != null){m_OnStartFilling();}
        if(m_EvtStartFilling != null){m_EvtStartFilling.Invoke();}
      };
      act.AddAction(act_Init);
      // Second handler on the same event, so it runs after the callbacks: it aims the lasers from
      // slot 1 in reverse, or else from the line's value, and shows 0 on the valuable at once.
      act_Init.StartActionEvent += () => {

        // indice dans le pii, le 10 de 1 10.
        var firstBoxPositionIndex = m_Reverse ? 1 :(int)m_NbrLine.Value ;
        var posStart = m_NbrLine.GetSlot(firstBoxPositionIndex).transform.position;
        SetLasers(m_CurrentValue, posStart, m_Reverse);
        m_CurrentV.SetValue(0, 1000f);
      };
      int qtyLaserAtStart = (int)m_NbrLine.Value;

      for(int i = 0; i < m_CurrentValue; i++){
        int IndexVlbToRemove = m_NbrLine.IntValue - (i+1);
        if(m_Reverse){
          IndexVlbToRemove = i + 1;
        }

        int NewVlbV = GetValuableIntValue();
        var act_MinusOne = new ActionDelegate();
        act_MinusOne.StartActionEvent += () => {
          // si multiplicateur.
          if(m_CurrentValuablesAggregate != null){
            m_CurrentValuablesAggregate.LoseOne();
          }
        };

        // destruction effective.
        act.AddAction(act_MinusOne);
        act.AddAction( ActLaserRemove_LL(IndexVlbToRemove, qtyLaserAtStart)  );
      }
      var act_Stop = new ActionDelegate();

      act_Stop.StartActionEvent += () => {
        m_CurrentValue = 0;
        if(m_CurrentV != null){
          Object.Destroy(m_CurrentV.gameObject);
        }
        m_CurrentV      = null;

        Hide(true);
        if(m_OnEndFilling != null){m_OnEndFilling();}
        if(m_EvtEndFilling != null){m_EvtEndFilling.Invoke();}
      };
      act.AddAction(act_Stop);
      return act;
    }

    /// <summary>
    /// Places the laser displayer one unit left of the start slot and turned 180 degrees when the
    /// flag is true (the caller passes m_Reverse), or one unit right with no rotation otherwise,
    /// then rebuilds laserNumber lasers.
    /// </summary>
    private void SetLasers(int laserNumber, Vector3 position, bool fromLeftToRight)
    {
      if(fromLeftToRight){
        laserDisplayer.transform.position = position + new Vector3(-1, 0, 0);
        laserDisplayer.transform.rotation= Quaternion.Euler(0f, 0f, 180f);
      }

      else{
        laserDisplayer.transform.position = position + new Vector3(1, 0, 0);
        laserDisplayer.transform.rotation = Quaternion.Euler(0f,0f,0f) ;
      }
      laserDisplayer.Clear();
      laserDisplayer.RefreshView(laserNumber);
      // Puts laser i on the slot it will remove and keeps the laser's own z: slot i + 1 in
      // reverse, otherwise Value - i, e.g. Value 8 with three units gives slots 8, 7, 6.
      for (int i = 0; i < m_CurrentValue; ++i)
      {
        var lastRemovePosition = m_Reverse ? i + 1 : (int)m_NbrLine.Value - i;
        var position1 = m_NbrLine.GetSlot(lastRemovePosition).transform.position;
        var laserTransform = laserDisplayer.CreatedLasersTransforms.ElementAtOrDefault(i);
        laserTransform.position = new Vector3(position1.x, position1.y, laserTransform.position.z);
        laserTransform.localScale = Vector3.one;
      }

      laserDisplayer.PlayLaserSound();
    }

    ActionBase ActLaserRemove_LL(int _v, int nbrLineValueAtStart){
      var act = new ActionSerie();
      Vector3 Pos = m_NbrLine.GetSlot(_v).transform.position;
      var actionInit = new ActionDelegate();
      var actionVanish = new ActionDelegate();
      actionInit.StartActionEvent += () => {
        // Laser index that matches slot _v: _v - 1 in reverse, or else start value minus _v minus
        // 1; e.g. start 8 and first slot 7 give laser 0, the one placed on slot 8.
        laserDisplayer.LaserVanishingAnimation( m_Reverse ? _v - 1 : nbrLineValueAtStart - _v - 1,
          m_Reverse ? 0.5f : 1f);
      };
      actionVanish.StartActionEvent += () => {
        if(m_Explosion != null){
          Object.Instantiate(m_Explosion, Pos, m_Explosion.transform.rotation);
        }
        SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.25f);
        m_NbrLine.ClearBoxs();
        if(m_Reverse){
          m_NbrLine.SetValueRange(_v, m_NbrLine.IntValue );
        }
        else{
          m_NbrLine.SetValueRange(0, _v );
          m_NbrLine.Refresh();

          HideTextValue(_v +1);
          if(m_NbrLine.LGraduation.Contains(_v+1) ){
            m_NbrLine.Graduate(_v+1);
          }
          if(_v > 0){
            Graduate_LL(_v);
          }
        }
      };
      act.AddAction(actionInit);

      act.AddAction(new ActionWait(m_Speed));
      act.AddAction(actionVanish);
      return act;
    }

    /// <summary>
    /// One removal step: explosion and sound at slot _v, then the line's filled boxes are rebuilt
    /// for the shorter range.
    /// </summary>
    ActionBase ActRemove_LL(int _v){
      var act = new ActionSerie();
      Vector3 Pos = m_NbrLine.GetSlot(_v).transform.position;

      var act_Explosion = new ActionDelegate();
      act_Explosion.StartActionEvent += () => {
        if(m_Explosion != null){
          Object.Instantiate(m_Explosion, Pos, m_Explosion.transform.rotation);
        }
        SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.15f);
        m_NbrLine.ClearBoxs();
        // Reverse keeps _v through the current value and drops the low end; otherwise the range
        // becomes 0 to _v, the label above _v is blanked (and put back if it is a graduation), and
        // _v gets a black label.
        if(m_Reverse){
          m_NbrLine.SetValueRange(_v, m_NbrLine.IntValue );
        }
        else{
          m_NbrLine.SetValueRange(0, _v );
          m_NbrLine.Refresh();

          HideTextValue(_v +1);
          if(m_NbrLine.LGraduation.Contains(_v+1) ){
            m_NbrLine.Graduate(_v+1);
          }
          if(_v > 0){
            Graduate_LL(_v);
          }
        }
      };
      act.AddAction(act_Explosion);
      return act;
    }


    void HideTextValue(int _value){
      var Tx = m_NbrLine.GetTxMesh(_value);
      Tx.text = "";
    }
    void Graduate_LL(int _value){
      var Tx = m_NbrLine.GetTxMesh(_value);
      Tx.text = _value.ToString();
      Tx.color = Color.black;
      Tx.characterSize = 0.05f;
    }

    /// <summary>
    /// Hides the pipe after the base reset, so AddToPipe refuses valuables until it is shown again.
    /// </summary>
    public override void Reset(){
      base.Reset();
      Hide(true);
    }
  }
}
