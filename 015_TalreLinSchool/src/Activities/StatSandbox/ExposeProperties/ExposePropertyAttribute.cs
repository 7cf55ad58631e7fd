/*
 * Marker attribute with no data, allowed only on properties.
 */
using System;

namespace TalreLin.School.Activities.StatSandbox.ExposeProperties
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ExposePropertyAttribute : Attribute
	{
	}
}
