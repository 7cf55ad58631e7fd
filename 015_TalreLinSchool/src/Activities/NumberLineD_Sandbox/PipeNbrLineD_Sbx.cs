/*
 * Adds a dropped valuable onto the number line one unit at a time. AddToPipe takes the valuable
 * and sets the unit icon from the tag bundle. ComputeAdd then queues a serie that scales it, adds
 * one ActAdd step per unit until the line's range is full, and pauses around tens. Each ActAdd
 * takes one unit off the valuable and inserts ActPopUnit, which pops an icon on the next slot and
 * extends the filled range from m_StartValue to m_CurrentValue. RefreshPos, hooked to the line's
 * refresh event, resyncs both values from the line.
 */
using TalreLin.School.Core.TagIcons;
using TalreLin.School.Core.Tools.NbrLine;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using System;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.NumberLineD_Sandbox
{
  public class PipeNbrLineD_Sbx : PipeNbrLineBase
  {
    [Inject]
    protected IInstantiator instantiator;

    [Inject]
    protected TagIconBundle m_TagIcoBk;

    /// <summary>
    /// End of the filled range during a fill; m_StartValue is where the current fill began, and it
    /// moves on when the fill ends.
    /// </summary>
    private int             m_CurrentValue;
    private int             m_StartValue;

    [SerializeField]
    private Texture2D       m_UnitTexture;
    [SerializeField]
    private GameObject      m_ObjToCreate;
    [SerializeField]
    private GameObject      m_RootUnit;

    private float           m_TimeToAddOne;
    /// <summary>
    /// Held true by the pause step until Next() lowers it.
    /// </summary>
    private bool            m_blocked = true;
    public bool m_AnimWaitAtTen = true;

    public void Next(){
      m_blocked = false;
    }

    protected override void AddToPipe(ValuableBase _vlb)
    {
      if(m_IsHide == false && m_CurrentV == null && _vlb.transform.parent == null){
        // activation
        base.AddToPipe(_vlb);
        // Blanks the label at the current end, then writes it back only if that value is a
        // graduation.
        HideTextValue(m_CurrentValue);
        if(m_NbrLine.LGraduation.Contains(m_CurrentValue) ){
          m_NbrLine.Graduate(m_CurrentValue);
        }

        _vlb.gameObject.ApplyAll((Touchable bx) => { bx.enabled = false; });

        _vlb.transform.parent = m_RootVlb.gameObject.transform;
        _vlb.transform.localPosition = Vector3.zero;

        m_RootVlb.Compute();

        m_CurrentV = _vlb;
        // Unit icon looked up from the valuable's unit; ActPopUnit puts it on each spawned unit.
        m_UnitTexture = m_TagIcoBk.GetElement(_vlb.GetUnit());
        m_NbrLine.m_UnitName = _vlb.GetUnit();
        m_NbrLine.SetUnitName(m_UnitTexture);
        ComputeAdd();
      }
    }

    public override void RefreshPos(){
      // Runs whenever the line refreshes, so the next fill starts from the line's value.
      m_CurrentValue = m_NbrLine.IntValue;
      m_StartValue = m_CurrentValue;
      SetPos_LL(m_CurrentValue);
    }
    protected override void AttachtoNbrLine(TalreLin.School.Core.Tools.NbrLineD.NbrLine _line)
    {
      base.AttachtoNbrLine(_line);
      _line.m_OnRefresh += RefreshPos;
    }

    ActionBase ActAdd(){
      var act = new ActionSerie();

      // Takes one unit off the valuable (the aggregate loses an object, or else the value drops by
      // one), re-lays out m_RA and plays the sound.
      var act_DestroyAfterCreation = new ActionDelegate();
      act_DestroyAfterCreation.StartActionEvent += () => {
        if(m_CurrentV != null){
          if(m_CurrentValuablesAggregate != null){
            m_CurrentValuablesAggregate.LoseOne();
          }
          else{
            m_CurrentV.SetValue((int)m_CurrentV.Value - 1, 1000f);
          }
          m_RA.Compute();
        }
        SoundMgr.PlaySoundOnCam ("Sounds/chtonk2", 0.15f);
      };
      var act_UP = new ActionDelegate();
      BugFix.ReportIf(m_NbrLine == null, "PipeNbrLineD_Sbx.ActAdd, m_NbrLine is null.");

      // Runs after the pop step has incremented m_CurrentValue, so it blanks the label just
      // written on the new end and keeps it only for graduations; act_A in ComputeAdd labels the
      // final end.
      act_UP.StartActionEvent += () => {
        HideTextValue(m_CurrentValue);
        if(m_NbrLine.LGraduation.Contains(m_CurrentValue) ){
          m_NbrLine.Graduate(m_CurrentValue);
        }
      };

      act.AddAction(act_DestroyAfterCreation);
      // ActPopUnit is passed as a delegate, so it is built when this step is reached and reads
      // m_CurrentValue after the previous unit's increment.
      act.AddAction( new ActionInsertAction(ActPopUnit) );
      act.AddAction(act_UP);
      return act;
    }

    ActionBase ActPopUnit(){
      var act = new ActionSerie();

      GameObject Go = instantiator.InstantiatePrefab(m_ObjToCreate);
      Go.GetComponentRecu<Renderer>().GetMat().mainTexture = m_UnitTexture;
      Go.transform.parent = m_RootUnit.transform;
      Go.transform.localScale = Vector3.zero;

      // Target slot is the next one, clamped to the line's range: end 4 gives slot 5, and end 100
      // on a range of 100 stays 100.
      int Value = m_CurrentValue + 1;
      Value = Mathf.Min(Value, m_NbrLine.Range());

      GameObject LocalFixedTemoToFollow = m_NbrLine.GetSlot(Value);

      Go.transform.position = LocalFixedTemoToFollow.transform.position;
      Go.transform.rotation = LocalFixedTemoToFollow.transform.rotation;

      var act_GrapLL = new ActionDelegate();
      act_GrapLL.StartActionEvent += () => {
        Graduate_LL(Value);
      };

      var act_GSclUnitR = new ActionInterpolate(Ease.SineIn,0,1,m_TimeToAddOne,null);
      act_GSclUnitR.m_UpdateValue += () => {
        Go.transform.localScale = Vector3.one * act_GSclUnitR.GetValue();
      };
      // After the scale-in the icon is removed and the filled range grows to end at m_CurrentValue
      // + 1.
      var act_D = new ActionDelegate();
      act_D.StartActionEvent += () => {
        UnityEngine.Object.Destroy(Go);
        m_NbrLine.SetValueRange(m_StartValue, m_CurrentValue + 1);
        m_CurrentValue ++;
      };
      act.AddAction(act_GrapLL);
      act.AddAction(act_GSclUnitR);
      act.AddAction(act_D);

      return act;
    }

    void Graduate_LL(int _value){
      var Tx = m_NbrLine.GetTxMesh(_value);
      Tx.text = _value.ToString();
      Tx.color = Color.black;
      Tx.characterSize = 0.05f;
    }
    void HideTextValue(int _value){
      var Tx = m_NbrLine.GetTxMesh(_value);
      Tx.text = "";
    }

    void ComputeAdd(){
      m_CurrentValue = m_StartValue;
      // Units to add: the value, multiplied by the aggregate's object count when there is one.
      int Value = (int)m_CurrentV.Value;
      m_CurrentValuablesAggregate = m_CurrentV.GetComponentInChildren<ValuablesAggregate>();
      if(m_CurrentValuablesAggregate != null){
        Value *= m_CurrentValuablesAggregate.AggregateObjectsCount();
      }

      var act = new ActionSerie();
      act.AddAction(()=>{
        m_RootVlb.m_AnchorH = RendererAnchor.AnchorTypeH.MIDDLE;
        m_RootVlb.m_AnchorW = RendererAnchor.AnchorTypeW.LEFT;
        m_RootVlb.Compute();

        m_NbrLine.m_IsFilling = true;

        if(m_OnStartFilling != null){m_OnStartFilling();}
        if(m_EvtStartFilling != null){m_EvtStartFilling.Invoke();}
      });
      var ActIntScl = new ActionInterpolateVec3(Ease.BackIn, m_CurrentV.transform.localScale, Vector3.one, 0.35f,null);
      ActIntScl.m_UpdateValue += () =>{
        m_CurrentV.transform.localScale = ActIntScl.GetValue();
        m_RootVlb.Compute();
      };
      act.AddAction(ActIntScl);

      act.AddAction( new ActionWait(0.35f));

      // Large fills run faster: 0.05 s per unit above 10 units, 0.25 s otherwise.
      if(Value > 10){
        m_TimeToAddOne = 0.05f;
      }
      else{
        m_TimeToAddOne = 0.25f;
      }

      for(int i = 0; i < Value; i++){
        // Both tests use build-time values; the loop stops adding once the line's range is full.
        if((m_CurrentValue + i) >= m_NbrLine.Range()){
          break;
        }
        // At each non-zero multiple of ten, with fewer than 10 units left, a step moves the pipe
        // there and waits for Next(); otherwise it waits 0.3 s. E.g. start 0 with 25 units waits
        // 0.3 s at 10 and halts at 20.
        if( (m_CurrentValue + i) > 0 && (m_CurrentValue + i)%10 == 0 &&m_AnimWaitAtTen){
          if ( Value - i < 10)
          {
            var act_wait = new ActionDelegate();

            var Val = m_CurrentValue + i;
            act_wait.StartActionEvent += () => {
              SetPos_LL(Val);
              m_blocked = true;
            };
            act_wait.DoActionEvent += () => {
              return m_blocked;
            };
            act_wait.EndActionEvent += () => {
              m_blocked = true;
            };
            act.AddAction( act_wait );
          }
          else
          {
            act.AddAction( new ActionWait(0.3f));
          }
        }
        act.AddAction( ActAdd() );
      }
      var act_A = new ActionDelegate();
      // Labels the final end, clamped to the range, and advances m_StartValue by the full count
      // even when the range cut the fill short.
      act_A.StartActionEvent += () => {
        Graduate_LL(Mathf.Min(m_StartValue + Value, m_NbrLine.Range()));
        m_NbrLine.m_IsFilling = false;
        Hide(true);
        SetPos_LL(m_StartValue);
        m_StartValue += Value;
        SetPos_LL(m_StartValue);
      };
      act.AddAction(act_A);

      // Checked at build time, before m_StartValue advances: on overflow the valuable is handed
      // back instead of destroyed.
      if(m_StartValue + Value > m_NbrLine.Range()){
        act.AddAction( new ActionInsertAction(ActRejectVlb) );
      }
      else{
        act.AddAction(()=>{
          if(m_CurrentV != null){
            UnityEngine.Object.Destroy(m_CurrentV.gameObject);
          }
        });
      }

      act.AddAction(()=>{
        m_CurrentV = null;
        m_CurrentValuablesAggregate = null;
        if(m_OnEndFilling != null){m_OnEndFilling();}
        if(m_EvtEndFilling != null){m_EvtEndFilling.Invoke();}
      });

      m_ActMgr.Add( act );
    }

    /// <summary>
    /// Clears counters, references and spawned units, and shows the pipe again.
    /// </summary>
    public override void Reset(){
      m_CurrentV          = null;
      m_CurrentValuablesAggregate = null;
      m_CurrentValue      = 0;
      m_StartValue        = 0;
      m_RootUnit.ClearAllChild();
      m_IsHide = false;
    }

    ActionSerie ActRejectVlb(){
      var act = new ActionSerie();
      // Unparents the valuable, re-enables its Touchables and sets it 2 units above the pipe at
      // scale one.
      act.AddAction(() =>{
        m_CurrentV.transform.SetParent(null);
        m_CurrentV.gameObject.ApplyAll((Touchable bx) => { bx.enabled = true; });
        // pour passer devant le buffet.

        var pos = base.transform.position;
        m_CurrentV.transform.position = pos + new Vector3(0,2,0);
        m_CurrentV.transform.localScale = Vector3.one;
      });
      return act;
    }

  }
}
