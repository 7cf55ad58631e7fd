/*
 * Renders the camera image through a material that overlays a tinted colour, with the strength set
 * by `intensity` and the tint by `color`. The navigation manager drives both fields to fade the
 * screen to and from a colour. The material is built once from `overlayShader` on the first
 * resource check. When the platform lacks support, the frame is copied through unchanged.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace TalreLin.School.Hub.Navigation
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("Image Effects/Other/Screen Overlay")]
	public class Fader : PostEffectsBase
	{
		public Color color;
		[Range(0, 1)]
		public float intensity = 1;

		[SerializeField]
		private Shader overlayShader;
		private Material overlayMaterial;

		public override bool CheckResources()
		{
			CheckSupport(false);
			if (overlayMaterial == null)
			{
				overlayMaterial = new Material(overlayShader);
			}
			if (!isSupported)
				ReportAutoDisable();
			return isSupported;
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (CheckResources() == false)
			{
				// Without support, the source is still copied so the camera keeps producing an
				// image.
				Graphics.Blit(source, destination);
				return;
			}


			var uvTransform = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
			overlayMaterial.SetVector("_UV_Transform", uvTransform);
			overlayMaterial.SetFloat("_Intensity", intensity);

			overlayMaterial.SetColor("_Overlay", color);

			Graphics.Blit(source, destination, overlayMaterial);
		}
	}
}
