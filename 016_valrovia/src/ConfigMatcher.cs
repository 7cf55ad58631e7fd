/*
 * Decides whether two IConfig objects match by comparing a registered list of attribute values for
 * their pair of runtime types. Each rule is stored under one ordered pair of types but looked up
 * in both orders, so a rule for (A, B) also serves (B, A).
 */
using System.Collections.Generic;
using System.Linq;

public class ConfigMatcher : IMatcherConfig
{
    private Dictionary<KeyValuePair<System.Type, System.Type>, List<string>> m_MathRules = new Dictionary<KeyValuePair<System.Type, System.Type>, List<string>>();

    public bool Match(IConfig _conf1, IConfig _conf2)
    {
        // Null configs, or a type pair with no rule, never match.
        if (_conf1 == null || _conf2 == null)
            return false;

        var l = GetRule(_conf1.GetType(), _conf2.GetType());
        if (l != null)
        {
            var Lvals = _conf1.GetAttributes(l.ToArray());
            var Lvals2 = _conf2.GetAttributes(l.ToArray());

            // Values are compared position by position with Equals, so the second list must be at
            // least as long as the first; a rule with no attributes always matches.
            for (int i = 0; i < Lvals.Count; i++)
            {
                if (!Lvals[i].Equals(Lvals2[i]))
                    return false;
            }
            return true;
        }
        return false;
    }

    public void AddMatchingRule(System.Type _t1, System.Type _t2, params string[] _attributes)
    {
        // The first rule for a pair, in either order, is kept and later ones are ignored.
        if (GetRule(_t1, _t2) == null)
            m_MathRules.Add(new KeyValuePair<System.Type, System.Type>(_t1, _t2), _attributes.ToList());
    }

    private List<string> GetRule(System.Type _t1, System.Type _t2)
    {
        var pair1 = new KeyValuePair<System.Type, System.Type>(_t1, _t2);
        var pair2 = new KeyValuePair<System.Type, System.Type>(_t2, _t1);
        if (m_MathRules.ContainsKey(pair1))
            return m_MathRules[pair1];
        else if (m_MathRules.ContainsKey(pair2))
            return m_MathRules[pair2];

        return null;
    }
}
