/*
 * Empty MonoBehaviour base; ImagePhotoshop derives from it and marks a property with
 * ExposeProperty.
 */
using UnityEngine;

namespace TalreLin.School.Activities.StatSandbox.ExposeProperties
{
	public class ExposableMonobehaviour : MonoBehaviour
	{
	}
}
