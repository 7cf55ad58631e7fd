/*
 * One graduation mark on the number line: it can be shown or hidden, positioned, coloured and
 * sized, given a material, and labelled with a string value whose text can be animated in or out.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface IGraduationView
	{
		bool ViewActivated			{ get; set; }

		void SetPosition(Vector3 _position);
		void SetColor(Color _color);
		void SetAlpha(float _alpha);
		void SetTextAlpha(float _alpha);
		void SetTextSize(float _size);
		void SetHeight(float _height);
		void SetThickness(float _thickness);

		void DisplayValue(string _value);

		void SetMaterial(Material _material);

		void ShowTextAnimate(bool show);
	}
}
