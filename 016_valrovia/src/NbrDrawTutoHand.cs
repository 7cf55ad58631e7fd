/*
 * Plays an idle hint in which a hand object traces the tutor trail while the player has not
 * touched for a while. Each frame it reads the owner's state. Tutor keeps the idle timer fresh,
 * and Finger waits for the idle delay before queuing a hint series. Explosion hides the hand and
 * removes this component.
 */
using UnityEngine;


public class NbrDrawTutoHand : MonoBehaviour
{
    [Zenject.Inject]
    private MultiTouchMgr m_TouchableMgr = null;
    private ActionMgr m_ActMgr = new ActionMgr();

    public GameObject m_Hand;
    public NbrDrawMgr m_KLAD;

    /// <summary>
    /// Time of the last touch or hint end; idle time is measured from it.
    /// </summary>
    private float m_TimeStamp;

    private void Start()
    {
        m_TimeStamp = Time.time;
        m_ActMgr.Start();
    }

    private void Update()
    {
        m_ActMgr.Update();

        if (m_KLAD.GetState() == NbrDrawMgr.State.Tutor)
        {
            m_TimeStamp = Time.time;
        }
        else if (m_KLAD.GetState() == NbrDrawMgr.State.Finger)
        {
            // While a hint is running, a new press hides the hand at once.
            if (m_ActMgr.GetNbAction() > 0)
            {
                // A click down while the hint plays hides the hand and resets the idle
                // timer.
                if (m_TouchableMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
                {
                    m_ActMgr.Clear();
                    ActionSerie newActSerie0 = new ActionSerie();
                    newActSerie0.AddAction(new ActionTutoAD(m_Hand, false));
                    m_ActMgr.Add(newActSerie0);
                    m_TimeStamp = Time.time;
                }
            }
            else
            {
                // Any touch state other than None counts as activity.
                if(m_TouchableMgr.CurrentState != MultiTouchMgr.TouchState.None)
                {
                    m_TimeStamp = Time.time;
                }

                if (Time.time - m_TimeStamp > m_IdleDelay)
                {
                    // After the first 2 s hint, each following hint waits a random 4 to 7 s.
                    m_IdleDelay = 4f + UnityEngine.Random.Range(0f, 3f);

                    StartTuto();
                }
            }
        }
        else if (m_KLAD.GetState() == NbrDrawMgr.State.Explosion)
        {
            // This runs every frame in Explosion; the queued series hides the hand and then
            // destroys this component.
            m_ActMgr.Clear();

            ActionSerie newActSerie0 = new ActionSerie();
            newActSerie0.AddAction(new ActionTutoAD(m_Hand, false));
            ActionDelegate newDeleteAct = new ActionDelegate();
            newDeleteAct.StartActionEvent += () => { Destroy(this); };
            newActSerie0.AddAction(newDeleteAct);
            m_ActMgr.Add(newActSerie0);
        }
    }

    private float m_IdleDelay = 2f;
    public void StartTuto()
    {
        // The hand starts 1.1 units in front of the first trail point.
        Vector3 pos = m_KLAD.GetLPnt()[0];
        pos.z -= 1.1f;
        m_Hand.transform.position = pos;
        m_ActMgr.Add(ComputeAction_LL());

    }

    private ActionBase ComputeAction_LL()
    {
        ActionSerie newActSerie = new ActionSerie();
        var _LPnt = m_KLAD.GetLPnt();
        newActSerie.AddAction(new ActionTutoAD(m_Hand, true));
        newActSerie.AddAction(new ActionTutoClicDownUp(m_Hand, true));
        newActSerie.AddAction(new ActionWait(0.3f));
        // The hand moves from point i to point i+1 and then skips to i+2. With 7 points, it moves
        // 0 to 1, 2 to 3 and 4 to 5, each over 0.5 s.
        for (int i = 0; i < _LPnt.Count - 2; i += 2)
        {
            Vector3 start = _LPnt[i];
            Vector3 end = _LPnt[i + 1];
            start.z = end.z = _LPnt[i].z - 1.1f;
            newActSerie.AddAction(new ActionTutoMove(m_Hand, start, end, 0.5f));
        }
        newActSerie.AddAction(new ActionTutoClicDownUp(m_Hand, false));
        newActSerie.AddAction(new ActionTutoAD(m_Hand, false));
        ActionDelegate newActDel = new ActionDelegate();
        // Resetting the timestamp makes the next idle delay count from the end of the hint.
        newActDel.StartActionEvent += () => { m_TimeStamp = Time.time; };
        newActSerie.AddAction(newActDel);
        return newActSerie;
    }
}
