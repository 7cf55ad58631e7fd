/*
 * Lets a component run a delegate on demand; action must be set before Trigger is called.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Utilities
{
	public class ActionComponent : MonoBehaviour
	{
		public Action	action;

		public void Trigger()
		{
			action();
		}
	}
}
