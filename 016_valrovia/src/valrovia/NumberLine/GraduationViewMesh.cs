/*
 * Draws a graduation tick as a scaled mesh with a TextMesh label. Awake gives the renderer its own
 * copy of the source material, so color and alpha changes touch only this tick. It also keeps the
 * mesh's starting scale, so the height and thickness setters each change a single axis.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public class GraduationViewMesh : GraduationView
	{
		#region Methods
		#region Setters
		/// <summary>
		/// Holds the mesh scale from Awake: SetHeight writes y and SetThickness writes x, while the
		/// other axes keep their Awake values.
		/// </summary>
		private Vector3 meshScale = Vector3.zero;
		private Vector3 textScale = Vector3.zero;
		#endregion
		#region Unity Methods
		private void Awake()
		{
			meshRenderer.material = Instantiate(materialSource);
			meshScale = meshTransform.localScale;
		}
		#endregion
		#region Public Methods
		public override void SetColor(Color _color) { meshRenderer.material.color = _color; }
		/// <summary>
		/// Alpha is set through the shader float "_Alpha", not through the material color's alpha.
		/// </summary>
		public override void SetAlpha(float _alpha) { meshRenderer.material.SetFloat("_Alpha", _alpha); }
		public override void SetTextAlpha(float _alpha) { Color c = text.color; c.a = _alpha; text.color = c; }
		public override void SetTextSize(float _size)
		{
			textScale.x = _size;
			textScale.y = _size;
			textTransform.localScale = textScale;
		}
		public override void SetPosition(Vector3 _position) { transform.localPosition = _position; }
		public override void SetHeight(float _height)
		{
			meshScale.y = _height;
			meshTransform.localScale = meshScale;
		}
		public override void SetThickness(float _thickness)
		{
			meshScale.x = _thickness;
			meshTransform.localScale = meshScale;
		}

		public override void DisplayValue(string _value)
		{
			text.text = _value;
		}
		#endregion
		protected override void SetViewIsActivated(bool _activated)
		{
			// Only the renderers are disabled, so the tick and label are hidden while the
			// GameObject stays active.
			viewIsActivated = _activated;
			meshRenderer.enabled = viewIsActivated;
			textRenderer.enabled = viewIsActivated;
		}
		#endregion
		#region Inspector
		[SerializeField] private MeshRenderer meshRenderer;
		[SerializeField] private Transform meshTransform;
		[SerializeField] private Material materialSource;
		[SerializeField] private TextMesh text;
		[SerializeField] private Transform textTransform;
		[SerializeField] private MeshRenderer textRenderer;
		#endregion
	}
}
