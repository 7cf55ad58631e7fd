/*
 * Serializable data for one session's guidelines: a lookup key, a title and the list of goal
 * strings.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Hub.SessionGuidelines.Goals.Scripts {
    [Serializable]
    public class SessionGoalBundle {
		public string key;

		public string title;
		public List<string> goals = new List<string>();
	}
}
