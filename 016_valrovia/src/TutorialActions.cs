/*
 * Tutorial actions that animate an on-screen hand through an Animator: appearing and vanishing,
 * pressing, releasing and clicking. There are also composite demos of tapping a Touchable,
 * dragging an object along a path and tracing a line. The simple actions fire an animator trigger
 * or bool on start and check the current state of layer 0 to report progress. The composite ones
 * build an ActionSerie of these plus ActionTutoMove and ActionWait steps in StartAction, forward
 * Update_LL and EndAction to it, and rebuild the serie on every start.
 */
using System.Collections.Generic;
using UnityEngine;

#region Base class
public class ActionTutobase : ActionDelegate
{
    #region Protected
    protected GameObject m_Hand;
    protected GameObject m_Finger;
    protected Animator m_Anim;
    protected TutoHand m_TutoHand;
    #endregion //Protected
    /// <summary>
    /// The hand needs a TutoHand component, and its first child is taken as the finger, whose
    /// position drag and draw steps follow.
    /// </summary>
    public ActionTutobase(GameObject _HandAnim)
    {
        m_Hand = _HandAnim;
        m_Finger = m_Hand.transform.GetChild(0).gameObject;
        m_TutoHand = m_Hand.GetComponent<TutoHand>();
        m_Anim = m_TutoHand.m_Anim;
    }
    public ActionTutobase(TutoHand _HandAnim)
    {
        m_TutoHand = _HandAnim;
        m_Hand = _HandAnim.gameObject;
        m_Anim = m_TutoHand.m_Anim;
        m_Finger = m_Hand.transform.GetChild(0).gameObject;
    }
}
#endregion //Base class

#region ActionTutoClic
public class ActionTutoClic : ActionTutobase
{
    #region Private
    private bool m_HasStartClic = false;
    #endregion //Private
    public ActionTutoClic(GameObject _HandAnim) : base(_HandAnim)
    {
    }
    /// <summary>
    /// Resetting the flag lets the same instance run again inside a looping serie.
    /// </summary>
    public override void StartAction()
    {
        m_HasStartClic = false;
        base.StartAction();
        m_Anim.SetTrigger("ClicRapide");
    }
    /// <summary>
    /// Returns true until the animator has entered ClicRapide after the trigger, then true while it
    /// stays there and false once it leaves.
    /// </summary>
    public override bool Update_LL()
    {
        if (m_HasStartClic == false)
        {
            m_HasStartClic = m_Anim.GetCurrentAnimatorStateInfo(0).IsName("ClicRapide");
            return true;
        }
        return m_Anim.GetCurrentAnimatorStateInfo(0).IsName("ClicRapide");
    }
}
#endregion//ActionTutoClic

#region ActionTutoClicDownUp
public class ActionTutoClicDownUp : ActionTutobase
{
    #region Private
    private bool m_IsDown;
    private string m_StateName = "Touch";
    #endregion //Private
    /// <summary>
    /// _down selects the Down state with Drag set true; otherwise it selects the Up state with Drag
    /// false. DoActionEvent returns true until the animator is in that state.
    /// </summary>
    public ActionTutoClicDownUp(GameObject _go, bool _down) : base(_go)
    {
        m_IsDown = _down;
        if (m_IsDown)
        {
            m_StateName = "Down";
        }
        else
        {
            m_StateName = "Up";
        }

        StartActionEvent += () =>
        {
            m_Anim.SetBool("Drag", m_IsDown);
        };
        DoActionEvent += () =>
        {
            return !m_Anim.GetCurrentAnimatorStateInfo(0).IsName(m_StateName);
        };
    }
}
#endregion //ActionTutoClicDownUp

#region ActionTutoClicTch
public class ActionTutoClicTch : ActionTutobase
{
    #region Private
    private Touchable m_Tch;
    private bool m_Appear;
    private bool m_Disappear;
    private ActionSerie m_ActS = new ActionSerie();
    private float m_Speed = 1.0f;
    private float m_RepeatTime = 2.0f;
    #endregion //Private
    /// <summary>
    /// _repeatTime is the wait between demos, _speed goes to the move step, and the two flags
    /// decide whether the hand appears and disappears in each loop.
    /// </summary>
    public ActionTutoClicTch(GameObject _Hand,Touchable _Tch,float _repeatTime = 2.0f,float _speed = 1.0f, bool _Appear = true, bool _Disappear = true) : base(_Hand)
    {
        m_Tch = _Tch;
        m_Speed = _speed; 
        m_Appear = _Appear;
        m_Disappear = _Disappear;
        m_RepeatTime = _repeatTime;
    }
    /// <summary>
    /// Builds a looping serie: optional appear, move to one unit less z than the touchable, click,
    /// optional disappear, then a wait of m_RepeatTime before it repeats. With no touchable the
    /// serie is empty.
    /// </summary>
    public override void StartAction()
    {
        base.StartAction();
        m_ActS = new ActionSerie();
        if (m_Tch != null)
        {
            Vector3 ppos = m_Tch.transform.position;
            ppos.z--;
            m_ActS.m_IsLooping = true;
            ActionTutoAD ActionTutoAD1 = new ActionTutoAD(m_Hand, true);
            ActionTutoMove ActionTutoMove = new ActionTutoMove(m_Hand, ppos, m_Speed);
            ActionTutoClic ActionTutoClic = new ActionTutoClic(m_Hand);
            ActionTutoAD ActionTutoAD2 = new ActionTutoAD(m_Hand, false);
            if (m_Appear)
            {
                m_ActS.AddAction(ActionTutoAD1); 
            }
            m_ActS.AddAction(ActionTutoMove);
            m_ActS.AddAction(ActionTutoClic);
            if (m_Disappear)
            {
                m_ActS.AddAction(ActionTutoAD2);
            }
            m_ActS.AddAction(new ActionWait(m_RepeatTime));
        }
        m_ActS.StartAction();
    }
    /// <summary>
    /// Finishes when the touchable is gone or its TouchMgr reports it as the current touchable;
    /// otherwise it advances the looping serie and keeps running.
    /// </summary>
    public override bool Update_LL()
    {
        if (m_Tch == null)
        {
            return false;
        }
        if ((m_Tch.TouchMgr != null) && (m_Tch.TouchMgr.CurrentTouchable == m_Tch))
        {
            return false;
        }
        if (m_ActS != null)
        {
            m_ActS.Update_LL();
        }
        return true;
    }
    /// <summary>
    /// Hiding here makes the hand vanish even when the serie ends before its disappear step.
    /// </summary>
    public override void EndAction()
    {
        base.EndAction();
        m_ActS.EndAction();
        if (m_Disappear)
        {
            m_TutoHand.SetInvisible();
        }
    }
}
#endregion // ActionTutoClicTch

#region ActionTutoDrag
public class ActionTutoDragGo : ActionTutobase
{
    #region Private
    private GameObject m_GoToDrag;
    private ActionSerie m_ActS;
    private List<Vector3> m_Lpos = new List<Vector3>();
    private float m_Speed = 1.0f;
    private bool m_FadeIn = true;
    private bool m_FadeOut = true;
    #endregion // Private

    #region Public
    public System.Action m_OnClickDown;
    public System.Action m_OnClickUp; 
    /// <summary>
    /// Offset from the dragged object's position to the grab point. Like both callbacks, it is read
    /// in StartAction, so set it before the action starts.
    /// </summary>
    public Vector3 m_DecalPos = Vector3.zero;
    #endregion //Public

    public ActionTutoDragGo(GameObject _Hand, GameObject _goToDrag, List<Vector3> _lpos, float _speed = 1.0f, bool _fadeIn = true, bool _fadeOut = false) : base(_Hand)
    {
        m_Lpos.AddRange(_lpos);
        m_Speed = _speed;
        m_GoToDrag = _goToDrag;
        m_FadeIn = _fadeIn;
        m_FadeOut = _fadeOut;
    }
    /// <summary>
    /// The hand fades in only if hidden and m_FadeIn is set, and is released first if it is not
    /// already up. It then moves to the grab point at the camera's z plus 0.5, waits 0.3, presses
    /// and runs m_OnClickDown. After following m_Lpos, it waits 0.3, releases and runs m_OnClickUp.
    /// </summary>
    public override void StartAction()
    {
        base.StartAction();
        m_ActS = new ActionSerie();
        if (! m_TutoHand.IsVisible() && m_FadeIn)
        {
            m_ActS.AddAction(new ActionTutoAD(m_Hand, true));
        }
        if (! m_TutoHand.IsUp())
        {
            m_ActS.AddAction(new ActionTutoClicDownUp(m_Hand, false));
        }
        Vector3 acpos = m_GoToDrag.transform.position;
        acpos += m_DecalPos;
        acpos.z = Camera.main.transform.position.z + 0.5f;
        m_ActS.AddAction(new ActionTutoMove(m_Hand, acpos, m_Speed));
        m_ActS.AddAction(new ActionWait(0.3f));
        m_ActS.AddAction(new ActionTutoClicDownUp(m_Hand, true));
        if (m_OnClickDown != null)
        {
            m_ActS.AddAction(m_OnClickDown);
        }
        for (int i = 0; i < m_Lpos.Count; i++)
        {
            Vector3 pos = m_Lpos[i];
            pos.z = acpos.z;
            ActionTutoMove atm = new ActionTutoMove(m_Hand, pos, m_Speed);
            // On each update of a path move, the dragged object jumps to the finger's position
            // while keeping its own z.
            atm.OnUpdated += () =>
            {
                Vector3 ptmp = m_Finger.transform.position;
                ptmp.z = m_GoToDrag.transform.position.z;
                m_GoToDrag.transform.position = ptmp;
            };
            m_ActS.AddAction(atm);
        }
        m_ActS.AddAction(new ActionWait(0.3f));
        m_ActS.AddAction(new ActionTutoClicDownUp(m_Hand, false));
        if (m_OnClickUp != null)
        {
            m_ActS.AddAction(m_OnClickUp);
        }
        if (m_FadeOut)
        {
            m_ActS.AddAction(new ActionTutoAD(m_Hand, false));
        }
        m_ActS.StartAction();
    }
    public override bool Update_LL()
    {
        return m_ActS.Update_LL();
    }
    public override void EndAction()
    {
        base.EndAction();
        m_ActS.EndAction();
    }
}
#endregion // ActionTutoDrag

#region ActionTutoAD
public class ActionTutoAD : ActionTutobase
{
    #region Private
    private bool m_Appear;
    private string m_Trigger ="";
    #endregion //Private
    /// <summary>
    /// Fires Apparition or Disparition on start. A disappear request is dropped when the animator
    /// is already in Disparition or Invisible, so a hiding or hidden hand is not told to disappear
    /// again.
    /// </summary>
    public ActionTutoAD(GameObject _HandAnim, bool _appear) : base(_HandAnim)
    {
        m_Appear = _appear;
        if (m_Appear)
        {
            m_Trigger = "Apparition";
        }
        else
        {
            m_Trigger = "Disparition";
        }
        StartActionEvent += () =>
        {
            bool startAction = true;
            if (m_Appear == false)
            {
                if (m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Disparition") ||
                    m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Invisible"))
                {
                    startAction=false;
                }
            }
            if (startAction)
            {
                m_Anim.SetTrigger(m_Trigger);
            }
        };
    }
}
#endregion //ActionTutoAD

#region ActionTutoDraw

public class ActionTutoDraw : ActionTutobase
{
    #region Private

    private bool m_Appear;
    private bool m_Disappear;
    private GameObject m_Trail;
    private bool m_IsMoving;
    private List<Vector3> m_LPnt = new List<Vector3>();
    private ActionSerie m_ActS = new ActionSerie();
    private float m_Speed = 1.0f;
    
    #endregion //Private

    #region Methods
    /// <summary>
    /// _lpnt must hold at least one point, and _trail, if given, needs a TrailRenderer.
    /// </summary>
    public ActionTutoDraw(GameObject _hand, List<Vector3> _lpnt,float _speed = 1.0f,bool _appear = true, bool _disappear = true,GameObject _trail=null) : base(_hand)
    {
        m_LPnt.AddRange(_lpnt);
        m_Appear = _appear;
        m_Disappear = _disappear;
        m_Speed = _speed;
        m_Trail = _trail;
    }
    public override void StartAction()
    {
        base.StartAction();
        // The trail is moved to the start point and cleared so it draws no streak from where it
        // was.
        if (m_Trail != null)
        {
            m_Trail.transform.position = m_LPnt[0];
            m_Trail.GetComponent<TrailRenderer>().Clear();
        }
        m_ActS = new ActionSerie();
        ActionTutoAD ActionTutoAD1 = new ActionTutoAD(m_Hand, true);
        ActionTutoMove ActionTutoMove = new ActionTutoMove(m_Hand, m_LPnt[0], m_Speed);
        ActionTutoClicDownUp ActionTutoClicDown = new ActionTutoClicDownUp(m_Hand, true);
        // One move per consecutive pair of points: three points give two moves, and a single point
        // gives none.
        ActionSerie ActS1 = new ActionSerie();
        for (int i = 0; i < (m_LPnt.Count - 1); i++)
        {
            ActS1.AddAction(new ActionTutoMove(m_Hand, m_LPnt[i], m_LPnt[i + 1], m_Speed));
        }
        ActionTutoClicDownUp ActionTutoClicUp = new ActionTutoClicDownUp(m_Hand, false);
        ActionTutoAD ActionTutoAD2 = new ActionTutoAD(m_Hand, false);
        if (m_Appear)
        {
            m_ActS.AddAction(ActionTutoAD1); 
        }
        m_ActS.AddAction(ActionTutoMove);
        m_ActS.AddAction(ActionTutoClicDown);
        // m_IsMoving brackets the path moves, so the trail follows the finger only while the hand
        // is pressed.
        m_ActS.AddAction(() =>
        {
            m_IsMoving = true;
        });
        m_ActS.AddAction(ActS1);
        m_ActS.AddAction(() =>
        {
            m_IsMoving = false;
        });
        m_ActS.AddAction(ActionTutoClicUp);
        if (m_Disappear)
        {
            m_ActS.AddAction(ActionTutoAD2);
        }
        m_ActS.StartAction();
    }
    public override bool Update_LL()
    {
        if ((m_IsMoving) && (m_Trail != null))
        {
            // The trail sits 0.1 further along z than the finger.
            m_Trail.transform.position = m_Finger.transform.position + new Vector3(0, 0, 0.1f);
        }
        return m_ActS.Update_LL();
    }
    public override void EndAction()
    {
        base.EndAction();
        m_ActS.EndAction();
    }
    public override void Abort()
    {
        base.Abort();
    }
    #endregion //Methods
}
#endregion //ActionTutoDraw
