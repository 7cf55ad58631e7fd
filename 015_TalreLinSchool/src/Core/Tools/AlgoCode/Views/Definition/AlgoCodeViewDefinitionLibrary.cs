/*
 * Asset holding node view definitions that can be created from the Unity asset menu; GetDefinition
 * returns the first definition whose token matches ignoring case, or the default value when none
 * does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
	[CreateAssetMenu(fileName = "AlgoCodeDefinitionLibrary", menuName = "TalreLin/School/AlgoCode/DefinitionLibrary")]
	public class AlgoCodeViewDefinitionLibrary : ScriptableObject
	{
		[SerializeField]
		public List<AlgoCodeNodeViewDefinition> definitions;

		public AlgoCodeNodeViewDefinition GetDefinition(string token) =>
			definitions.FirstOrDefault(d => d.Token.Equals(token, StringComparison.OrdinalIgnoreCase));
	}
}
