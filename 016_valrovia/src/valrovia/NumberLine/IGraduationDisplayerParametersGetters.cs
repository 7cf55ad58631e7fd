/*
 * Read-only graduation display settings: tick height, thickness, colour and alpha, plus the
 * label's alpha and size.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface IGraduationDisplayerParametersGetters 
	{
		float GraduationsHeight				{ get; }
		float GraduationsThickness			{ get; }

		Color GraduationsColor				{ get; }
		float GraduationsAlpha              { get; }

		float GraduationsTextAlpha			{ get; }
		float GraduationsTextSize			{ get; }
	}
}
