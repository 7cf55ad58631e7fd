/*
 * Deferred-creation wrappers in four generic forms, taking one to four arguments. The arguments
 * are captured in the constructor but reach the factory only on the first update, so whatever work
 * the factory does happens then, not at construction. Each StartAction clears m_Started, so a
 * restarted wrapper calls the factory again and drives a fresh inner action. Abort builds an inner
 * action if none exists yet, so the inner Abort has a target, and then runs the base Abort.
 */
using System;

/// <summary>
/// One-argument form; the value waits in m_Argument until the factory runs.
/// </summary>
public class ActionInsertActionArg<T> : ActionDelegate
{
    public Func<T, ActionBase> m_Func;

    private T m_Argument;

    /// <summary>
    /// Null until the first update or Abort. After a restart it still holds the previous inner
    /// action until the next update replaces it.
    /// </summary>
    private ActionBase m_ActToCreate;

    /// <summary>
    /// False from StartAction until the first update. Abort also sets it, which blocks a later
    /// factory call.
    /// </summary>
    private bool m_Started;

    public ActionInsertActionArg(Func<T, ActionBase> _func, T _arg)
    {
        this.m_Argument = _arg;
        this.m_Aborted = false;
        this.m_Func = _func;
        base.StartActionEvent += delegate
        {
        };
        base.DoActionEvent += delegate
        {
            // The factory runs here, on the first update rather than in StartAction, so the inner
            // action starts in the same frame as its first Update_LL.
            if (!this.m_Started)
            {
                this.m_ActToCreate = this.m_Func(this.m_Argument);
                this.m_Started = true;
                this.m_ActToCreate.StartAction();
            }
            return this.m_ActToCreate.Update_LL();
        };
        base.EndActionEvent += delegate
        {
            // Ending the wrapper reaches the inner action built earlier through this handler.
            this.m_ActToCreate.EndAction();
        };
    }

    public override void StartAction()
    {
        this.m_Started = false;
        base.StartAction();
    }

    public override void Abort()
    {
        this.m_Started = true;
        if (this.m_ActToCreate == null)
        {
            this.m_ActToCreate = this.m_Func(this.m_Argument);
        }
        this.m_ActToCreate.Abort();
        base.Abort();
    }
}

/// <summary>
/// Two-argument form; both stored values are passed to the factory in constructor order.
/// </summary>
public class ActionInsertActionArg<T, U> : ActionDelegate
{
    public Func<T, U, ActionBase> m_Func;

    private T m_Argument;

    private U m_Argument2;

    private ActionBase m_ActToCreate;

    private bool m_Started;

    public ActionInsertActionArg(Func<T, U, ActionBase> _func, T _arg, U _arg2)
    {
        this.m_Argument = _arg;
        this.m_Argument2 = _arg2;
        this.m_Aborted = false;
        this.m_Func = _func;
        base.StartActionEvent += delegate
        {
        };
        base.DoActionEvent += delegate
        {
            if (!this.m_Started)
            {
                // Example: built with (f, 3, "x"), the first update calls f(3, "x"), starts what
                // it returns and ticks it at once.
                this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2);
                this.m_Started = true;
                this.m_ActToCreate.StartAction();
            }
            return this.m_ActToCreate.Update_LL();
        };
        base.EndActionEvent += delegate
        {
            this.m_ActToCreate.EndAction();
        };
    }

    public override void StartAction()
    {
        this.m_Started = false;
        base.StartAction();
    }

    public override void Abort()
    {
        // Set before the factory call so that no later update builds a second inner action after
        // this abort.
        this.m_Started = true;
        if (this.m_ActToCreate == null)
        {
            this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2);
        }
        this.m_ActToCreate.Abort();
        base.Abort();
    }
}

/// <summary>
/// Three-argument form; it behaves like the others, with a third stored value handed to the
/// factory.
/// </summary>
public class ActionInsertActionArg<T, U, V> : ActionDelegate
{
    public Func<T, U, V, ActionBase> m_Func;

    private T m_Argument;

    private U m_Argument2;

    private V m_Argument3;

    private ActionBase m_ActToCreate;

    private bool m_Started;

    public ActionInsertActionArg(Func<T, U, V, ActionBase> _func, T _arg, U _arg2, V _arg3)
    {
        this.m_Argument = _arg;
        this.m_Argument2 = _arg2;
        this.m_Argument3 = _arg3;
        this.m_Aborted = false;
        this.m_Func = _func;
        base.StartActionEvent += delegate
        {
        };
        base.DoActionEvent += delegate
        {
            if (!this.m_Started)
            {
                this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2, this.m_Argument3);
                this.m_Started = true;
                this.m_ActToCreate.StartAction();
            }
            return this.m_ActToCreate.Update_LL();
        };
        base.EndActionEvent += delegate
        {
            this.m_ActToCreate.EndAction();
        };
    }

    public override void StartAction()
    {
        this.m_Started = false;
        base.StartAction();
    }

    public override void Abort()
    {
        this.m_Started = true;
        if (this.m_ActToCreate == null)
        {
            this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2, this.m_Argument3);
        }
        this.m_ActToCreate.Abort();
        base.Abort();
    }
}

/// <summary>
/// Four-argument form; the four stored values are passed in the order given to the constructor.
/// </summary>
public class ActionInsertActionArg<T, U, V, W> : ActionDelegate
{
    public Func<T, U, V, W, ActionBase> m_Func;

    private T m_Argument;

    private U m_Argument2;

    private V m_Argument3;

    private W m_Argument4;

    private ActionBase m_ActToCreate;

    private bool m_Started;

    public ActionInsertActionArg(Func<T, U, V, W, ActionBase> _func, T _arg, U _arg2, V _arg3, W _arg4)
    {
        this.m_Argument = _arg;
        this.m_Argument2 = _arg2;
        this.m_Argument3 = _arg3;
        this.m_Argument4 = _arg4;
        this.m_Aborted = false;
        this.m_Func = _func;
        base.StartActionEvent += delegate
        {
        };
        base.DoActionEvent += delegate
        {
            if (!this.m_Started)
            {
                this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2, this.m_Argument3, this.m_Argument4);
                this.m_Started = true;
                this.m_ActToCreate.StartAction();
            }
            return this.m_ActToCreate.Update_LL();
        };
        base.EndActionEvent += delegate
        {
            this.m_ActToCreate.EndAction();
        };
    }

    public override void StartAction()
    {
        this.m_Started = false;
        base.StartAction();
    }

    public override void Abort()
    {
        this.m_Started = true;
        if (this.m_ActToCreate == null)
        {
            // If Abort comes before any update, the factory is called here only to have something
            // to abort, and that action is aborted without ever being started.
            this.m_ActToCreate = this.m_Func(this.m_Argument, this.m_Argument2, this.m_Argument3, this.m_Argument4);
        }
        this.m_ActToCreate.Abort();
        base.Abort();
    }
}
