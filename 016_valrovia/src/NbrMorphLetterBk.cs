/*
 * Builds a single shared bank of morph target letters from a recognition letter bank. Each
 * non-inverted recognition letter yields a NbrMorphLetterPto, which loads the Resources text asset
 * "Morph_" plus the letter name. It parses that asset as JSON lists of x/y points and turns each
 * inner list into one stroke.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class NbrMorphLetterBk
{
	public static NbrMorphLetterBk Inst;

	public List<NbrMorphLetterPto> m_LTargetLetter;

	public void Start(NbrRecoLetterBk _RecoBk)
	{
		// Only the first call builds the list and publishes Inst; any later call, even on another
		// instance, returns without building anything.
		if (Inst == null)
		{
			m_LTargetLetter = new List<NbrMorphLetterPto>();
			CreateBkFromRecoBank_LL(_RecoBk);
			Inst = this;
		}
	}

	private void CreateBkFromRecoBank_LL(NbrRecoLetterBk _RecoBk)
	{
		for (int i = 0; i < _RecoBk.m_LLetter.Count; i++)
		{
			if (_RecoBk.m_LLetter[i].m_IsInverted == false)
			{
				m_LTargetLetter.Add(new NbrMorphLetterPto(_RecoBk.m_LLetter[i].m_Name));
			}
		}
	}

}

public class NbrMorphLetterPto
{
	public string m_Name;
	public List<NbrRecoStrokeBase> m_LStroke = new List<NbrRecoStrokeBase>();

	private class MorphPoint
	{
		public float x;
		public float y;

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}

		public static MorphPoint FromVector2(Vector2 V)
		{
			return new MorphPoint { x = V.x, y = V.y };
		}

		public static List<NbrRecoPnt> LNbrRecoPntFromLPoint(List<MorphPoint> _LP)
		{
			List<NbrRecoPnt> _LNbrRP = new List<NbrRecoPnt>();
			for (int i = 0; i < _LP.Count; i++)
			{
				_LNbrRP.Add((NbrRecoPnt)_LP[i].ToVector2());
			}
			return _LNbrRP;
		}
	}

	public NbrMorphLetterPto(string _Name)
	{
		m_Name = _Name;
		string path = "Morph_" + m_Name;
		var jsonData = Resources.Load<TextAsset>(path);
		// A missing asset is only logged, so this letter keeps an empty stroke list.
		if (jsonData == null)
		{
			Debug.Log("NbrMorph: unable to load resource " + path);
		}
		else
		{
			var l_path = JsonConvert.DeserializeObject<List<List<MorphPoint>>>(jsonData.text);
			foreach (var L_point in l_path)
			{
				NbrRecoStrokeBase nbrRS = new NbrRecoStrokeBase();
				nbrRS.m_LPnt.AddRange(MorphPoint.LNbrRecoPntFromLPoint(L_point));
				m_LStroke.Add(nbrRS);
			}
		}
	}
}
