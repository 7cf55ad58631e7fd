/*
 * Draws one number-line graduation as a sprite tick with a TextMeshPro label, and implements the
 * GraduationView setters for color, alpha, size, position, label text and visibility. Height and
 * thickness share one cached scale vector, so each setter changes only its own axis of the sprite
 * transform. Awake must run before SetHeight or SetThickness; otherwise the cached scale is still
 * zero and the other axes are written as zero.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public class GraduationViewSprite : GraduationView
	{
		#region Methods
		#region Setters
		/// <summary>
		/// Cached copy of the sprite's local scale. Height (y) and thickness (x) updates write
		/// through it, so each keeps the other's value and the original z.
		/// </summary>
		private Vector3 spriteScale = Vector3.zero;
		#endregion
		#region Unity Methods
		private void Awake()
		{
			spriteScale = spriteTransform.localScale;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// In Unity, reading spriteRenderer.material gives this renderer its own material instance,
		/// so the color change stays on this graduation. SetAlpha below changes the SpriteRenderer
		/// color instead.
		/// </summary>
		public override void SetColor(Color _color) { spriteRenderer.material.SetColor("_Color", _color); }
		public override void SetAlpha(float _alpha) { Color c = spriteRenderer.color; c.a = _alpha; spriteRenderer.color = c; }
		public override void SetTextAlpha(float _alpha) { Color c = text.color; c.a = _alpha; text.color = c; }
		public override void SetTextSize(float _size) { text.fontSize = _size; }
		public override void SetPosition(Vector3 _position) { transform.localPosition = _position; }
		public override void SetHeight(float _height)
		{
			spriteScale.y = _height;
			spriteTransform.localScale = spriteScale;
		}
		public override void SetThickness(float _thickness)
		{
			spriteScale.x = _thickness;
			spriteTransform.localScale = spriteScale;
		}

		public override void DisplayValue(string _value)
		{
			text.text = _value;
			// The outline takes the current text color, so it thickens the glyphs rather than
			// drawing a contrasting edge.
			text.outlineWidth = 0.01f;
			text.outlineColor = text.color;
		}
		#endregion
		/// <summary>
		/// Enables or disables both renderers without deactivating the GameObject, so the component
		/// keeps receiving calls.
		/// </summary>
		protected override void SetViewIsActivated(bool _activated)
		{
			viewIsActivated = _activated;
			spriteRenderer.enabled = viewIsActivated;
			textRenderer.enabled = viewIsActivated;
		}

		public override void SetMaterial(Material _material)
		{
			spriteRenderer.material = _material;
		}

		public override void ShowTextAnimate(bool show)
		{
			// A label with no text is never animated.
			if (string.IsNullOrEmpty(text.text))
				return;

			// Only y changes: 1 shows the label, and 0 flattens it out of sight while x stays 1.
			// The two-argument constructor leaves z at 0.
			var localScale = new Vector3(1, show ? 1 : 0);
			if (text.transform.localScale != localScale)
			{
				// The comparison above avoids restarting a tween when the scale is already at its
				// target. Killing running tweens first stops an earlier show or hide from
				// competing with this one.
				text.transform.DOKill();
				text.transform.DOScale(localScale, 0.1f);
			}
		}
		#endregion

		#region Inspector
		[SerializeField] private SpriteRenderer spriteRenderer;
		[SerializeField] private Transform spriteTransform;
		[SerializeField] private Material materialSource;
		[SerializeField] private TMPro.TextMeshPro text;
		[SerializeField] private MeshRenderer textRenderer;
		#endregion
	}
}
