using DG.Tweening;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	/// <summary>
	/// Tick view drawn with a mesh quad and a legacy TextMesh label; the mesh scale is cached so
	/// height and thickness can be set independently.
	/// </summary>
	public class GraduationViewMesh : GraduationView
	{
		#region Methods
		#region Setters
		private Vector3 meshScale = Vector3.zero;
		/// <summary>
		/// Starts at zero and only x and y are ever set, so z stays 0 once SetTextSize runs.
		/// </summary>
		private Vector3 textScale = Vector3.zero;
		#endregion
		#region Unity Methods
		private void Awake()
		{
			// Each tick gets its own material copy so colour and alpha changes don't spread to
			// every tick sharing the source material.
			meshRenderer.material = Instantiate(materialSource);
			// Caches the prefab's scale so SetHeight and SetThickness only overwrite one axis and
			// keep z.
			meshScale = meshTransform.localScale;
		}
		#endregion
		#region Public Methods
		public override void SetColor(Color _color) { meshRenderer.material.color = _color; }
		/// <summary>
		/// Alpha goes through a "_Alpha" shader property, so the material's shader must expose it.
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

	/// <summary>
	/// Tick view drawn with a SpriteRenderer and a TextMeshPro label.
	/// </summary>
	public class GraduationViewSprite : GraduationView
	{
		#region Methods
		#region Setters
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
		/// Colour goes to the material's "_Color" while alpha goes to the renderer colour, so the
		/// two setters touch different values.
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
			// The outline takes the current text colour, so a later colour change leaves the
			// outline in the old colour until the value is shown again.
			text.outlineWidth = 0.01f;
			text.outlineColor = text.color;
		}
		#endregion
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
			// An empty label is never animated, so blank ticks keep whatever scale they already
			// have.
			if (string.IsNullOrEmpty(text.text))
				return;

			// Hiding collapses only the y scale to 0; x stays 1 so the label shrinks vertically.
			var localScale = new Vector3(1, show ? 1 : 0);
			if (text.transform.localScale != localScale)
			{
				// Kills any running scale tween first so quick show/hide toggles don't fight each
				// other.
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
