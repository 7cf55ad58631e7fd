/*
 * Makes a character by name. It takes the prefab in m_LPerso whose name equals the config Name
 * (the last one if several match), instantiates it through Zenject and applies the config.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin;
using Zenject;

namespace TalreLin.School.Core.Tools.PersoShape
{
	public class PersoShapeCreator : MonoBehaviour 
	{
		[Inject]
		private 			IInstantiator instantiator;

		public 				List<GameObject> 	m_LPerso = new List<GameObject>();

		public PersoShapeBase Create(PersoShapeConfig _config , bool _addTags = false)
		{
			GameObject basePerso = null;

			for(int i = 0; i < m_LPerso.Count; i++)
			{
				if(m_LPerso[i].name == _config.Name)
				{
					basePerso = m_LPerso[i];
				}
			}

			GameObject instPerso = instantiator.InstantiatePrefab(basePerso);

			PersoShapeBase pscBase = instPerso.GetComponent<PersoShapeBase>();
			pscBase.Configure(_config);

			// When asked, it also adds PersoTags bound to the new character.
			if(_addTags)
			{
				PersoTags tags = instantiator.InstantiateComponent<PersoTags>(instPerso);
				tags.AttachToPerso(pscBase);
			}

			return pscBase;
		}
	}
}
