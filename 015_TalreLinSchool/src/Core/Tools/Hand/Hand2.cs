/*
 * Shows a hand of five fingers as paired on and off objects and raises Value of them, from 0 to 5.
 * Both SetValue overloads clamp the value, draw random finger indices and sort them, then swap the
 * result for a configured fallback when it matches a forbidden pattern. One overload applies the
 * result at once; the other returns an ActionSerie that raises the fingers one per step.
 * ActClose_LL builds the matching lowering sequence. HandPattern, HandFallBackPattern and
 * HandsForbiddenPattern hold the data for the pattern check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//---------------------------------------------------------------------------------------------------------
namespace TalreLin.School.Core.Tools.Hand {
//---------------------------------------------------------------------------------------------------------
    public class Hand2 : MonoBehaviour {
	//*********************************************************************************************************
	[SerializeField] private List<GameObject>		m_LDgtOn				    = new List<GameObject>();
	/// <summary>
	/// Indexed like m_LDgtOn: index 0 is the thumb and 4 the pinky, as in HandPattern. For each
	/// finger the code shows one of the two objects and hides the other.
	/// </summary>
	[SerializeField] private List<GameObject>		m_LDgtOff 				    = new List<GameObject>();
    /// <summary>
    /// Every asset in this list is checked in order by CheckForbiddenPatterns.
    /// </summary>
    [SerializeField] private List<HandsForbiddenPattern> handForbiddenPatterns  = new List<HandsForbiddenPattern>();
    //---------------------------------------------------------------------------------------------------------
    public int	Value{get;private set;}
    //---------------------------------------------------------------------------------------------------------
    public 	System.Action m_OnNewValue;
    /// <summary>
    /// Both callbacks fire after Value changes; this one also passes the hand.
    /// </summary>
    public System.Action<Hand2> m_OnNewValueHd;
    //---------------------------------------------------------------------------------------------------------
    public void	SetValue(int _value)
    {
        // The clamp keeps between 0 and 5 fingers, so 7 becomes 5 and -2 becomes 0. The display is
        // updated before the callbacks run.
        Value = Mathf.Clamp(_value, 0 ,5);
        Compute(Value);
        m_OnNewValue?.Invoke();
        m_OnNewValueHd?.Invoke(this);
    }
    //---------------------------------------------------------------------------------------------------------
    public ActionBase	SetValue(int _value, float _step, bool _reverse)
    {
    	// The callbacks fire here, before the returned actions run. Fingers that are already
    	// raised stay up, because ActDsp_LL only raises fingers.
    	Value = Mathf.Clamp(_value, 0 ,5);
    	List<int> l_Value = ComputeLDgt(Value);
    	m_OnNewValue?.Invoke();
        m_OnNewValueHd?.Invoke(this);

        return ActDsp_LL(l_Value, _step, _reverse);
    }
    //---------------------------------------------------------------------------------------------------------
    private List<int>	ComputeLDgt(int _v)
    {
    	List<int>	l_Value = new List<int>();
    	List<int>	l_Available = AppUtils.CreateIntList(0,4,1);
    	for (int i = 0; i < _v; i++)
    	{
    		l_Value.Add(AppUtils.GetElt(l_Available, true));
    	}
        // Sorting puts the fingers in ascending order, thumb first. The animation therefore runs
        // thumb to pinky unless reversed, and the order matches GetSortedFingers.
        l_Value.Sort();
        l_Value = CheckForbiddenPatterns(l_Value);
        return l_Value;
    }

    private List<int> CheckForbiddenPatterns(List<int> _pattern)
    {
        List<int> newPattern = _pattern;
        // Built once from the drawn fingers, so every asset is compared with the original draw,
        // not with a fallback chosen for an earlier asset. A later asset's match replaces the
        // earlier result.
        HandPattern currentPattern = new HandPattern(_pattern);
        for (int i = 0; i < handForbiddenPatterns.Count; i++)
        {
            HandsForbiddenPattern handForbiddenPattern = handForbiddenPatterns[i];
            for (int y = 0; y < handForbiddenPattern.ForbiddenPatterns.Count; y++)
            {
                if (currentPattern.ComparePattern(handForbiddenPattern.ForbiddenPatterns[y].ForbiddenPattern))
                {
                    List<HandPattern> fallbacks = handForbiddenPattern.ForbiddenPatterns[y].Fallbacks;
                    // Random.Range with ints excludes the upper bound, so any fallback can be
                    // picked; the list needs at least one entry.
                    newPattern = fallbacks[UnityEngine.Random.Range(0, fallbacks.Count)].GetSortedFingers();
                    break;
                }
            }
        }

        return newPattern;
    }
	//---------------------------------------------------------------------------------------------------------
    private void	Compute(int _v)
    {
    	List<int>	l_Value = ComputeLDgt(_v);
        Compute_LL(l_Value);
    }
    //---------------------------------------------------------------------------------------------------------
    private void	Compute_LL(List<int> _lIdx)
    {
    	// Reset also sets Value to 0, so Value is kept here and put back after it.
    	int l_Keep = Value;
    	Reset();
    	Value = l_Keep;
        for (int i = 0; i < _lIdx.Count; i++)
        {
            int l_idx = _lIdx[i];
            // Indices beyond the configured fingers are skipped instead of throwing.
            if (l_idx < m_LDgtOn.Count)
            {
                m_LDgtOn[l_idx].SetActive(true);
                m_LDgtOff[l_idx].SetActive(false);
            }
        }
    }
    //---------------------------------------------------------------------------------------------------------
    private void	Compute_LL(bool _dgt1, bool _dgt2, bool _dgt3, bool _dgt4, bool _dgt5)
    {
    	// Needs at least five entries in both lists. Each flag shows the on object and hides the
    	// off object of its finger.
    	m_LDgtOn[0].gameObject.SetActive(_dgt1);
        m_LDgtOff[0].gameObject.SetActive(!_dgt1);

        m_LDgtOn[1].gameObject.SetActive(_dgt2);
        m_LDgtOff[1].gameObject.SetActive(!_dgt2);

        m_LDgtOn[2].gameObject.SetActive(_dgt3);
        m_LDgtOff[2].gameObject.SetActive(!_dgt3);

        m_LDgtOn[3].gameObject.SetActive(_dgt4);
        m_LDgtOff[3].gameObject.SetActive(!_dgt4);

        m_LDgtOn[4].gameObject.SetActive(_dgt5);
        m_LDgtOff[4].gameObject.SetActive(!_dgt5);
    }
    //---------------------------------------------------------------------------------------------------------
    public void		Reset()
    {
    	Value = 0;
    	// Through ApplyFunc, every raised object is hidden and every lowered one is shown.
    	m_LDgtOn.ApplyFunc(go => go.SetActive(false));
        m_LDgtOff.ApplyFunc(go => go.SetActive(true));
    }
    //---------------------------------------------------------------------------------------------------------
    private ActionBase			ActDsp_LL(List<int> _lV, float _step, bool _reverse)
    {
    	ActionSerie				l_ActSerie = new ActionSerie();
    	// Reverses the caller's list in place.
    	if (_reverse) _lV.Reverse();

    	for (int idx = 0; idx < _lV.Count; idx++)
    	{
    		// Copying into a local declared inside the loop gives each delegate its own index. A
    		// captured idx would hold its value from after the loop in every delegate.
    		int	l_Idx = _lV[idx];

    		ActionDelegate l_ActOn = new ActionDelegate();
	    	l_ActOn.StartActionEvent += delegate () {
	    		m_LDgtOn[l_Idx].SetActive(true);
	    		m_LDgtOff[l_Idx].SetActive(false);
	    	};

    		l_ActSerie.AddAction(l_ActOn);
    		// Each finger is followed by a wait. Three fingers with step 0.2 give raise, wait,
    		// raise, wait, raise, wait: 0.6 of waiting in total.
    		l_ActSerie.AddAction(new ActionWait(_step));
    	}
    	return l_ActSerie;
    }
    //---------------------------------------------------------------------------------------------------------
    public ActionBase ActClose_LL(float _step, bool _reverse)
    {
    	ActionSerie	l_ActSerie = new ActionSerie();
    	List<int> 	l_Idx = new List<int>();
    	for (int i = 0; i < m_LDgtOn.Count; i++)
    	{
    		// activeInHierarchy is read when the series is built, so fingers raised later are not
    		// lowered. An inactive parent makes every finger count as lowered.
    		if (m_LDgtOn[i].activeInHierarchy)
    		{
    			l_Idx.Add(i);
    		}
    	}
    	if (_reverse) l_Idx.Reverse();
    	for (int i = 0; i < l_Idx.Count; i++)
    	{
    		int j = l_Idx[i];

    		ActionDelegate	l_Clse = new ActionDelegate();
    		l_Clse.StartActionEvent += delegate () {
	        	m_LDgtOn[j].SetActive(false);
	        	m_LDgtOff[j].SetActive(true);
	    	};
    		l_ActSerie.AddAction(l_Clse);
    		l_ActSerie.AddAction(new ActionWait(_step));
    	}
    	// Reset is queued last, so Value returns to 0 as part of the series, not at the call.
    	l_ActSerie.AddAction(Reset);

    	return l_ActSerie;
    }
    //*********************************************************************************************************
}
//---------------------------------------------------------------------------------------------------------
[Serializable]
public class HandPattern
{
    [SerializeField] private bool thumb;
    [SerializeField] private bool index;
    [SerializeField] private bool middle;
    [SerializeField] private bool ring;
    [SerializeField] private bool pinky;

    public bool Thumb => thumb;
    public bool Index => index;
    public bool Middle => middle;
    public bool Ring => ring;
    public bool Pinky => pinky;

    public HandPattern(bool _thumb = false, bool _index = false, bool _middle = false, bool _ring = false, bool _pinky = false)
    {
        thumb = _thumb;
        index = _index;
        middle = _middle;
        ring = _ring;
        pinky = _pinky;
    }

    /// <summary>
    /// Indices 0 to 4 set the matching finger; other indices are ignored and duplicates change
    /// nothing. So [1,2] raises the index and middle fingers.
    /// </summary>
    public HandPattern(List<int> _fingersOn)
    {
        if(_fingersOn.Contains(0))
        {
            thumb = true;
        }
        if(_fingersOn.Contains(1))
        {
            index = true;
        }
        if(_fingersOn.Contains(2))
        {
            middle = true;
        }
        if(_fingersOn.Contains(3))
        {
            ring = true;
        }
        if(_fingersOn.Contains(4))
        {
            pinky = true;
        }
    }

    /// <summary>
    /// Only a five-element array is read; any other length leaves every finger false.
    /// </summary>
    public HandPattern(bool[] _pattern)
    {
        if(_pattern.Length == 5)
        {
            thumb = _pattern[0];
            index = _pattern[1];
            middle = _pattern[2];
            ring = _pattern[3];
            pinky = _pattern[4];
        }
    }

    /// <summary>
    /// Returns the ascending indices of the raised fingers, the reverse of the list constructor.
    /// </summary>
    public List<int> GetSortedFingers()
    {
        List<int> fingers = new List<int>();
        if(thumb)
        {
            fingers.Add(0);
        }
        if(index)
        {
            fingers.Add(1);
        }
        if(middle)
        {
            fingers.Add(2);
        }
        if(ring)
        {
            fingers.Add(3);
        }
        if(pinky)
        {
            fingers.Add(4);
        }
        return fingers;
    }

    public bool[] GetSortedPattern()
    {
        return new bool[5] {thumb, index, middle, ring, pinky};
    }

    /// <summary>
    /// True only when all five flags match; a null _pattern throws.
    /// </summary>
    public bool ComparePattern(HandPattern _pattern)
    {
        bool isSamePattern = true;
        bool[] myPattern = GetSortedPattern();
        bool[] patternToCompare = _pattern.GetSortedPattern();
        for (int i = 0; i < myPattern.Length; i++)
        {
            if(myPattern[i] != patternToCompare[i])
            {
                isSamePattern = false;
                break;
            }
        }
        return isSamePattern;
    }
}

/// <summary>
/// Pairs a forbidden pattern with the patterns that may replace it. Name is only a label for the
/// entry.
/// </summary>
[Serializable]
public class HandFallBackPattern
{
    [SerializeField] private string name;
    [SerializeField] private HandPattern forbiddenPattern;

    public string Name => name;
    public HandPattern ForbiddenPattern => forbiddenPattern;
    public List<HandPattern> Fallbacks => fallbacks;
    [SerializeField] private List<HandPattern> fallbacks = new List<HandPattern>();
}

/// <summary>
/// An asset made from Unity's create menu. It holds the entries CheckForbiddenPatterns scans, and
/// the first match in each asset is used.
/// </summary>
[CreateAssetMenu(fileName = "HandForbiddenPatterns", menuName = "TalreLin/School/HandForbiddenPattern")]
public class HandsForbiddenPattern : ScriptableObject
{
    public List<HandFallBackPattern> ForbiddenPatterns => forbiddenPatterns;
    [SerializeField] private List<HandFallBackPattern> forbiddenPatterns = new List<HandFallBackPattern>();
}
//---------------------------------------------------------------------------------------------------------
}//END OF HERE
//---------------------------------------------------------------------------------------------------------
//*********************************************************************************************************
//#########################################################################################################
//#########################################################################################################
//*********************************************************************************************************
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
