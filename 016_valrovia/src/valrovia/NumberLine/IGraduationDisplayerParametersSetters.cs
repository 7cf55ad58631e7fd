/*
 * Setters paired with the graduation getters: height, thickness, colour and alpha, plus the
 * label's alpha and size, one value each.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface IGraduationDisplayerParametersSetters
	{
		void SetGraduationsHeight(float _heigh);
		void SetGraduationsThickness(float _thickness);

		void SetGraduationsColor(Color _color);
		void SetGraduationsAlpha(float _alpha);

		void SetGraduationsTextAlpha(float _alpha);
		void SetGraduationsTextSize(float _size);
	}
}
