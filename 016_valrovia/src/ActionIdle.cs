/// <summary>
/// A no-op action that never finishes; one shared instance lives in a static field.
/// </summary>
public class ActionIdle : ActionBase
{
    public static ActionIdle actionIdle = new ActionIdle();

    public override bool Update_LL()
    {
        return true;
    }
}
