/*
 * Static helpers for lists, text splitting, GameObject cleanup, rotations, Control-key chords and
 * CSV parsing. CSV text goes from lines to header names, then each row is split on ';' and checked
 * against the column count. Each row becomes a new T whose SetAttributes_LL receives name and
 * raw-string pairs. A failure while building a row is rethrown as a FormatException carrying the
 * 1-based row number.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class AppUtils
{
    
    /// <summary>
    /// Counts entries that Equals the value: 2 in [1,2,2] gives 2.
    /// </summary>
    public static int GetOccurence_LL<T>(this T _sz,List<T> _Lsz)
    {
        int res = 0;
        for (int i = 0; i < _Lsz.Count; i++)
            if (_Lsz[i].Equals(_sz)) res++;
        return res;
    }
    public static T GetElt<T>(this List<T> _lT,bool _remove=false)
	{
		// Otherwise picks a uniformly random index, since the integer Range excludes its upper
		// bound, and removes that element only when _remove is true.
		if (_lT.Count == 0) throw new ArgumentException("List is empty");
		int index = UnityEngine.Random.Range(0, _lT.Count);
		T res = _lT[index];
		if (_remove)
			_lT.RemoveAt(index);
		return res;
	}

    public static List<string> SplitText(this string _input, params char[] _char)
    {
        return SplitText(_input, StringSplitOptions.RemoveEmptyEntries, _char);
    }
    public static List<string> SplitText(string _input,StringSplitOptions _szOpt,params char[] _char)
    {
        return _input.Split(_char, _szOpt).ToList();
    }

    public static List<T> Split<T>(this string _input,Func<string,T> _func, params char[] _char)
    {
	    return Split(_input, StringSplitOptions.RemoveEmptyEntries, _func, _char);
        
    }
    public static List<T> Split<T>(this string _input , StringSplitOptions _szOpt,Func<string,T> _func,params char[] _char)
    {
        List<T> res = new List<T>();
        var items = _input.Split(_char, _szOpt);
		for (int i = 0; i < items.Length; i++)
			res.Add(_func(items[i]));
        return res;
    }
    

    /// <summary>
    /// Empties the caller's list while building the shuffled result, so the input is left with no
    /// elements.
    /// </summary>
    public static List<T> RandomList<T>(this List<T> _list)
    {
        List<T> res = new List<T>();
        while (_list.Count > 0)
        {
            int id = UnityEngine.Random.Range(0, _list.Count);
            res.Add(_list[id]);
            _list.RemoveAt(id);
        }
        return res;
    }


    public static List<int> CreateIntList(int _min, int _max, int _step =1)
    {
        List<int> res = new List<int>();
        // The bound is inclusive: (0,10,5) gives 0,5,10 and (0,9,5) gives 0,5; _step is expected
        // to be positive.
        for (int i = _min; i < _max + 1; i+= _step)
            res.Add(i);
        
        return res;
    }

    public static void ClearGOList(List<GameObject> _l,Action<GameObject> _ActGo = null)
    {
        for (int i = 0; i < _l.Count; i++)
        {
            // Null entries are skipped, and the callback runs on each object before Destroy; the
            // list is cleared in every case.
            if (_l[i] != null)
            {
                if (_ActGo != null)  _ActGo(_l[i]);
                UnityEngine.Object.Destroy(_l[i]);
            }
        }
        _l.Clear();
    }
    public static void ClearGOListMh<T>(List<T> _l, Action<GameObject> _ActGo = null) where T :MonoBehaviour
    {
        for (int i = 0; i < _l.Count; i++)
        {
            if (_l[i] != null)
            {
                if (_l[i].gameObject != null)
                {
                    if (_ActGo != null)  _ActGo(_l[i].gameObject);
                    UnityEngine.Object.Destroy(_l[i].gameObject);
                }
            }
        }
        _l.Clear();
    }


    public static void CleanListMh<T>(List<T> _l)
    {
        for (int i = 0; i < _l.Count; i++)
        {
            // Removes entries that are null or equal default(T), such as 0 for int; the i-- keeps
            // the index on the item that shifted into the freed slot.
            if(_l[i] != null)
                if (!_l[i].Equals(default(T))) continue;
            _l.RemoveAt(i);  i--;
        }
    }
	/// <summary>
	/// Returns how many whole _v fit in _value and subtracts them, leaving the remainder: 7.5 with
	/// 2 returns 3 and leaves 1.5. A value of zero or less returns 0 unchanged.
	/// </summary>
	public static int NbrV(this ref float _value, float _v)
	{
		return NbrV_LL(ref _value, _v, Mathf.FloorToInt);

	}
	/// <summary>
	/// _func sets the rounding: with CeilToInt, 7.5 and 2 give 4, leaving -0.5.
	/// </summary>
	public static int NbrV_LL(ref float _value, float _v,Func<float,int> _func)
	{
		int res = 0;

		if (_value > 0)
		{
			res = _func(_value / _v);
			if (res > 0)
				_value = _value - (_v * res);
		}
		return res;
	}
	public static List<T> CSVToConfig<T>(TextAsset textAsset, string[] names) where T : IConfig, new()
	{
		// Here the column names are supplied, so every line of the asset is treated as data and no
		// ';' trimming is done.
		List<string> textLines = textAsset.text.Split(
			new char[] { '\n', '\r' },
			StringSplitOptions.RemoveEmptyEntries).ToList();
		return CSVToConfig_LL<T>(names, textLines);
	}
	public static List<T> CSVToConfig<T>(TextAsset textAsset) where T : IConfig, new()
	{
		return CSVToConfig<T>(textAsset.text);
	}
	/// <summary>
	/// The first line holds the column names; leading semicolons are trimmed from every line, and
	/// trailing ones beyond the column count from data lines, so a trailing ';' adds no empty column.
	/// </summary>
	public static List<T> CSVToConfig<T>(string _textAsset) where T : IConfig, new()
	{
		List<string> textLines = _textAsset.Split(
			new char[] { '\n', '\r' },
			StringSplitOptions.RemoveEmptyEntries).ToList();
		for (int i = 0, j = textLines.Count; i < j; i++)
            textLines[i] = textLines[i].TrimStart(';');

        // With only a header, or no lines at all, the result is one default-constructed T rather
        // than an empty list.
        if (textLines.Count < 2)
		{
			List<T> _res = new List<T>(); _res.Add(new T());

			return _res;

		}
		string[] names = SplitText(textLines[0], ';').ToArray();
		textLines.RemoveAt(0);
		// With header "a;b", the row "1;2;" splits into 3 parts, so its trailing ';' is dropped to
		// give "1;2".
		for (int i = 0; i < textLines.Count; i++)
			while (textLines[i].EndsWith(";") && textLines[i].Split(';').Length > names.Length)
				textLines[i] = textLines[i].Substring(0, textLines[i].Length - 1);

		return CSVToConfig_LL<T>(names, textLines);
	}
	public static List<T> CSVToConfig_LL<T>(string[] names, List<string> rawValueLines) where T : IConfig, new()
	{
		List<string[]> rawSplitValueLines = new List<string[]>();
		int requiredValuesCount = names.Length;
		for (int i = 0; i < rawValueLines.Count; i++)
		{
			// StringSplitOptions.None keeps empty fields, so "1;;3" still counts as 3 values.
			string[] rawValues =
					rawValueLines[i].Split(
						new char[] { ';' }
                        , StringSplitOptions.None).ToArray();
			
			if (rawValues.Length != requiredValuesCount)
                throw new FormatException(
					string.Format("Line {0} must have {1} values", i + 1, requiredValuesCount));
			rawSplitValueLines.Add(rawValues);
		}
		return CSVToConfig_LL<T>(names, rawSplitValueLines);
	}
	public static List<T> CSVToConfig_LL<T>(string[] names, List<string[]> rawSplitValueLines) where T : IConfig, new()
	{
		List<T> configs = new List<T>();
		for (int i = 0; i < rawSplitValueLines.Count; i++)
		{
			try
			{
				configs.Add(CSVToConfig_LL<T>(names, rawSplitValueLines[i]));
			}
			catch (Exception e)
			{
				// Any failure in building a row is wrapped with its 1-based row index; count
				// mismatches have already thrown in the previous stage.
				throw new FormatException(string.Format("Line {0}: {1}", i + 1, e.Message));
			}
		}
		return configs;
	}
	public static T CSVToConfig_LL<T>(string[] names, string[] rawValues) where T : IConfig, new()
	{
		T config = new T();
		List<KeyValuePair<string, object>> attributes = new List<KeyValuePair<string, object>>();

		// Values stay raw strings, and converting them is left to SetAttributes_LL; arrays
		// reaching here through the CSV path always match names in length.
		for (int i = 0; i < names.Length; i++)
			attributes.Add(new KeyValuePair<string, object>(names[i], rawValues[i]));


		config.SetAttributes_LL(attributes.ToArray());
		return config;
	}

	public static void SetZRot(GameObject _go, float _rot, bool _local=true)
	{
   		float rotz = _rot;
		// Builds an up vector turned _rot degrees about Z, so 0 gives (0,1,0) and 90 gives
		// (-1,0,0), and looks along +Z, which yields a pure Z rotation.
		float sinz = Mathf.Sin(rotz * Mathf.Deg2Rad);
		float cosz = Mathf.Cos(rotz * Mathf.Deg2Rad);
		Vector3 lDir = new Vector3(-sinz, cosz, 0);

		if (_local)
			_go.transform.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1), lDir);
		else
			_go.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), lDir);
	}

	public static void SetYRot(GameObject _go, float _rot)
	{
		_go.transform.localRotation = Quaternion.AngleAxis(_rot, new Vector3(0, 1, 0));

	}

	public static bool CrthTouchDown(KeyCode _key)
	{
		bool bres = false;
		// True only on the frame _key goes down while either Control key is held.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			if (Input.GetKeyDown(_key))
				bres = true;
		}
		return bres;
	}
	public static string ChangeCommaInFloatOfCSVFile(string _conf)
	{
		StringBuilder sb = new StringBuilder(_conf);
		int start = 0;
		// Each quote pair has at most its first comma turned into '.', so "3,5" becomes "3.5". An
		// unmatched quote logs and ends the scan. Indices stay valid because the replacement keeps
		// the length.
		int quoteStart = _conf.IndexOf('"', start);
		while (quoteStart != -1)
		{
			int quoteEnd = _conf.IndexOf('"', quoteStart + 1);
			if (quoteEnd == -1)
			{

				Debug.Log(" Quote Parity Error in " + _conf);
				quoteStart = -1;
				continue;
			}
			int comma = _conf.IndexOf(',', quoteStart + 1, quoteEnd - quoteStart);
			if (comma != -1)
				sb[comma] = '.';
			quoteStart = _conf.IndexOf('"', quoteEnd + 1);
		}
		return sb.ToString();
	}



	public static string CleanCSVFile(string _conf)
	{
		string szRes;
		// Spaces are removed before quote positions are found, and quotes are stripped only after
		// the commas are converted.
		szRes = ChangeCommaInFloatOfCSVFile(_conf.Replace(" ", ""));
		szRes = szRes.Replace("\"", "");
		return szRes;
	}

}
