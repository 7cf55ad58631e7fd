using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic registry from names to elements; every lookup and registration lower-cases the name, so
/// "Hero" and "hero" are the same entry. Load is an empty hook for subclasses. The Load_LLL helpers
/// load every asset of a type under a Resources path and register each under a name produced by a
/// callback, either as the asset itself or after converting it.
/// </summary>
public abstract class BankBase<T> : IBank<T>, IBank
{
    protected Dictionary<string, T> m_DElements = new Dictionary<string, T>();

    public virtual T GetElement(string _name)
    {
        // A missing name returns default(T), which is null for reference types, instead of
        // throwing.
        T elt = default(T);
        var name = _name.ToLower();

        if (IsPresent(name))
            elt = m_DElements[name];

        return elt;
    }

    public virtual void Load()
    {
        return;
    }

    protected virtual void Load_LLL<U>(string _path, System.Func<U, string> _funcName, bool _override = false) where U : Object, T
    {
        var Lelts = Resources.LoadAll<U>(_path);
        for (int i = 0; i < Lelts.Length; i++)
        {
            // Without _override, the first asset registered under a name wins and later duplicates
            // are ignored.
            Register(_funcName(Lelts[i]), Lelts[i], _override);
        }
    }

    protected virtual void Load_LLL<U, V>(string _path, System.Func<U, string> _funcName, System.Func<U, V> _func, bool _override = false)
    where U : Object
    where V : T
    {
        var Ll = Resources.LoadAll<U>(_path);
        var Llelts = new List<V>();
        for (int i = 0; i < Ll.Length; i++)
        {
            Llelts.Add(_func(Ll[i]));
        }

        // Converted elements are registered by index, and each name still comes from the source
        // asset at the same index.
        for (int i = 0; i < Llelts.Count; i++)
        {
            Register(_funcName(Ll[i]), Llelts[i], _override);
        }
    }

    public virtual bool IsPresent(string _element)
    {
        return m_DElements.ContainsKey(_element.ToLower());
    }

    public virtual void Register(string _name, T _elt)
    {
        var name = _name.ToLower();
        // Behaves like the three-argument overload with override false: an existing name keeps its
        // first element.
        if (!IsPresent(name))
        {
            m_DElements.Add(name, _elt);
        }
    }

    public virtual void Register(string _name, T _elt, bool _override)
    {
        var name = _name.ToLower();
        if (!IsPresent(name))
        {
            m_DElements.Add(name, _elt);
        }
        else if (_override)
        {
            m_DElements[name] = _elt;
        }
    }

    public virtual int Count()
    {
        return m_DElements.Count;
    }

    public override string ToString()
    {
        // One lower-cased key per line, in dictionary enumeration order.
        string str = "";
        foreach (var key in m_DElements.Keys)
        {
            str += key + "\n";
        }
        return str;
    }

    public virtual void Clear()
    {
        m_DElements.Clear();
    }
}
