/*
 * Gives its Image a private material built from the PhotoshopFilter shader in Resources, and
 * exposes that material's color as ColorTint.
 */
using TalreLin.School.Activities.StatSandbox.ExposeProperties;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.StatSandbox.PhotoshopFilter
{
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public class ImagePhotoshop : ExposableMonobehaviour
	{
		private Material mat;
		private Image image;

		[ExposeProperty]
		public Color ColorTint
		{
			get { return mat.color; }
			set { mat.color = value; }
		}

		/// <summary>
		/// ColorTint needs mat, which exists only after Awake; ExecuteInEditMode makes Awake run in
		/// the editor too.
		/// </summary>
		private void Awake()
		{
			mat = new Material(Resources.Load<Shader>("PhotoshopFilter"));
			image = GetComponent<Image>();
			image.material = mat;
		}
	}
}
