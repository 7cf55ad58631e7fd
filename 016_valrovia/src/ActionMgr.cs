/*
 * Keeps a flat list of root actions and drives them. Add tags an action with this manager as its
 * root, appends it and starts it at once, while Update and FixedUpdate tick each action and drop
 * those that return false. Removals, whether from a false return or from Remove, go to a shared
 * pending list applied after the tick loop, so entries are not removed mid-walk. Lookup helpers
 * search by type, optionally into nested series and parallels. For teardown, Clear ends every
 * action, RemoveAll just drops them and ToTheEnd aborts them.
 */
using System;
using System.Collections.Generic;

public class ActionMgr
{
    private List<ActionBase> m_LAction;

    /// <summary>
    /// Shared by Update and FixedUpdate and emptied at the end of each, so a Remove call takes
    /// effect in whichever of the two runs next.
    /// </summary>
    private List<ActionBase> m_LActionToRemove = new List<ActionBase>();

    public ActionMgr()
    {
        this.m_LAction = new List<ActionBase>();
        this.m_LActionToRemove = new List<ActionBase>();
    }

    public void Start()
    {
        if (this.m_LAction != null)
        {
            this.Clear();
        }
        this.m_LAction = new List<ActionBase>();
    }

    public int GetNbAction()
    {
        return this.m_LAction.Count;
    }

    public void Add(ActionBase _Action)
    {
        _Action.m_Root = this;
        this.m_LAction.Add(_Action);
        _Action.StartAction();
    }

    public void PutOnTop(ActionBase _action)
    {
        // Moving an action to the end makes it tick and draw last in later passes; actions not in
        // the list are ignored.
        if (this.m_LAction.Contains(_action))
        {
            this.m_LAction.Remove(_action);
            this.m_LAction.Add(_action);
        }
    }

    public void Remove(ActionBase _Action)
    {
        this.m_LActionToRemove.Add(_Action);
        _Action = null;
    }

    public void Update()
    {
        if (this.m_LAction == null)
        {
            this.Start();
        }
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            if (!this.m_LAction[i].Update())
            {
                this.m_LActionToRemove.Add(this.m_LAction[i]);
            }
        }
        for (int j = 0; j < this.m_LActionToRemove.Count; j++)
        {
            this.m_LAction.Remove(this.m_LActionToRemove[j]);
        }
        this.m_LActionToRemove.Clear();
    }

    public void FixedUpdate()
    {
        if (this.m_LAction == null)
        {
            this.Start();
        }
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            if (!this.m_LAction[i].FixedUpdate())
            {
                this.m_LActionToRemove.Add(this.m_LAction[i]);
            }
        }
        for (int j = 0; j < this.m_LActionToRemove.Count; j++)
        {
            this.m_LAction.Remove(this.m_LActionToRemove[j]);
        }
        this.m_LActionToRemove.Clear();
    }

    public void OnGUI()
    {
        if (this.m_LAction != null)
        {
            for (int i = 0; i < this.m_LAction.Count; i++)
            {
                this.m_LAction[i].OnGUI();
            }
        }
    }

    public void RemoveAll()
    {
        if (this.m_LAction == null)
        {
            return;
        }
        // Unlike Clear, this drops the actions without calling EndAction on them.
        this.m_LAction.Clear();
        this.m_LAction = new List<ActionBase>();
    }

    public void Clear()
    {
        if (this.m_LAction == null)
        {
            return;
        }
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            this.m_LAction[i].EndAction();
            this.m_LAction[i] = null;
        }
        this.m_LAction.Clear();
        this.m_LAction = new List<ActionBase>();
    }

    public List<T> GetLActFromType<T>()
    {
        List<T> list = new List<T>();
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            // The is check also matches subclasses and interfaces, unlike the exact GetType match
            // used by the two Type-based lookups.
            if (this.m_LAction[i] is T)
            {
                list.Add(this.Encode<T>(this.m_LAction[i]));
            }
        }
        return list;
    }

    private T Encode<T>(object _obj)
    {
        if (_obj is T)
        {
            return (T)_obj;
        }
        throw new Exception("Obj is not : " + typeof(T));
    }

    public List<ActionBase> GetActionsOfType(Type _t)
    {
        List<ActionBase> list = new List<ActionBase>();
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            if (this.m_LAction[i].GetType() == _t)
            {
                list.Add(this.m_LAction[i]);
            }
        }
        return list;
    }

    public List<ActionBase> GetActionsOfTypeRecursive(Type _t)
    {
        List<ActionBase> list = new List<ActionBase>();
        for (int i = 0; i < this.m_LAction.Count; i++)
        {
            if (this.m_LAction[i].GetType() == _t)
            {
                list.Add(this.m_LAction[i]);
            }
            // A matching series or parallel is both added itself and searched for matches among
            // its children.
            if (this.m_LAction[i] is ActionSerie)
            {
                (this.m_LAction[i] as ActionSerie).GetActionOfType(_t, ref list);
            }
            else if (this.m_LAction[i] is ActionParallel)
            {
                (this.m_LAction[i] as ActionParallel).GetActionOfType(_t, ref list);
            }
        }
        return list;
    }

    public void ToTheEnd()
    {
        // The update clause leaves i at 0, and each pass removes the head, so the loop aborts and
        // drops entries front to back until the list is empty.
        for (int i = 0; i < this.m_LAction.Count; i--, i++)
        {
            ActionBase actionBase = this.m_LAction[i];
            this.m_LAction[i].Abort();
            this.m_LAction.Remove(actionBase);
        }
    }
}
