/*
 * Reports a character's tags by reading its current config on each request. Each category is
 * included only if its m_Tag flag is set. Awake binds to a PersoShapeBase on the same object, if
 * there is one.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Core;
using TalreLin;
using Zenject;

namespace TalreLin.School.Core.Tools.PersoShape
{
	public class PersoTags : TaggeableBase
	{
		[SerializeField]
		private PersoShapeBase 	m_Perso;

		public bool m_TagBras 	= true;
		public bool m_TagShape 	= true;
		public bool m_TagColor	= true;
		public bool m_TagFace 	= true;
		public bool m_TagJambe 	= true;
		public bool m_TagRuban 	= true;

		private void Awake()
		{
			PersoShapeBase perso = gameObject.GetComponent<PersoShapeBase>();

			if(perso != null)
			{
				AttachToPerso(perso);
			}
		}

		public override List<string> GetLTags ()
		{
			return ComputeTags();
		}
			
		private List<string> ComputeTags()
		{
			List<string> lResult = new List<string>();

			// With no character attached, the list is empty.
			if(m_Perso != null)
			{
				PersoShapeConfig psc = m_Perso.GetConfig() as PersoShapeConfig;

				if(m_TagShape)
					lResult.Add(psc.Name);

				if(m_TagColor)
				{
					// The colour tag is the name of the closest colour found by ColorUtils.
					lResult.Add(ColorUtils.GetClosestColName(psc.Col, ColorUtils.closestHSBColor));
				}

				if(m_TagBras)
				{
					if(psc.Bras)
						lResult.Add("Bras");
				}

				if(m_TagJambe)
				{
					// The leg tag applies only in HAUT mode, and the face option is reported as
					// "sourire".
					if(psc.Mode == PersoShapeConfig.HAUT)
						lResult.Add("Jambe");
				}

				if(m_TagRuban)
				{
					if(psc.Ruban)
						lResult.Add("Ruban");
				}

				if(m_TagFace)
				{
					if(psc.Face)
						lResult.Add("sourire");
				}
			}


			return lResult;
		}

		public void AttachToPerso(PersoShapeBase _perso)
		{
			m_Perso = _perso;
		}


	}
}
