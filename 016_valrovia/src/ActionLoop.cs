/// <summary>
/// Runs the serie again from the start until it has completed m_NbLoop times.
/// </summary>
public class ActionLoop : ActionSerie
{
    public int m_CurrentLoop;

    public int m_NbLoop = 1;

    public ActionLoop(int _NbLoop)
    {
        this.m_NbLoop = _NbLoop;
    }

    public override void StartAction()
    {
        base.StartAction();
        // Reset after base start, so restarting per loop from Update_LL would also reset it;
        // Update_LL calls StartAction, so the count is saved before.
        this.m_CurrentLoop = 0;
    }

    public override bool Update_LL()
    {
        if (base.Update_LL())
        {
            return true;
        }
        // With m_NbLoop at 0 or less the count never equals it and the loop runs forever.
        this.m_CurrentLoop++;
        if (this.m_CurrentLoop == this.m_NbLoop)
        {
            return false;
        }
        // This resets m_CurrentLoop to 0 as well, so the count is saved before and restored after.
        int currentLoop = this.m_CurrentLoop;
        this.StartAction();
        this.m_CurrentLoop = currentLoop;
        return true;
    }
}
