/*
 * Resolves free-text aliases to canonical keys, registered from text with one "key:alias,alias"
 * entry per line. Each key is stored as written, and its lowercased form heads its own alias list,
 * so a key also resolves to itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AliasMgr  {
	Dictionary<string, List<string>> m_DAlias = new Dictionary<string, List<string>>();


	public void Register(string _text)
	{
		var lal = _text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string sz in lal)
		{
			var items = sz.Split(new char[] { ':'}, System.StringSplitOptions.RemoveEmptyEntries);
			// For "Sword:Blade,Edge" the key "Sword" gets "sword" plus "Blade" and "Edge", which
			// are passed on with ToLower_LL.
			List<string> aliases = new List<string>(); aliases.Add(items[0].ToLower());
			if (items.Length>1)
				aliases.AddRange(items[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList());
			RegisterAlias_LL(items[0], aliases);
		}

	}
    public void RegisterAlias_LL(string _key, List<string> _LAlias)
    {
		// Registering a key again appends to its existing list instead of replacing it.
		if (!HasKey(_key))
			m_DAlias.Add(_key,new List<string>());
		m_DAlias[_key].AddRange<string,string,string>(ToLower_LL , _LAlias);
    }
	string ToLower_LL(string _sz)
	{
		return _sz.ToLower();
	}

    private void Clear()
    {
        m_DAlias.Clear();
    }
    public bool HasKey(string _key)
    {
	    return m_DAlias.ContainsKey(_key);
    }
    public string GetKeyFromAlias(string _alias , string _default = "")
	{
		string szres = _default;
		// Returns the first key, in dictionary enumeration order, whose list holds the lowercased
		// alias, or _default when none does.
		foreach(string k in m_DAlias.Keys)
			if (m_DAlias[k].Contains(_alias.ToLower())){
				szres = k;
				break;
			}
		return szres;
	}
}
