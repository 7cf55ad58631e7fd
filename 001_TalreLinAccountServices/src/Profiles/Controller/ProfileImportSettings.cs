/*
 * Serializable import options: a mode, and a path defaulting to "classes".
 */
using System;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Controller
{
	[Serializable]
	public class ProfileImportSettings
	{
		public ProfileImportMode importMode;
		public string importPath = "classes";
	}
}
