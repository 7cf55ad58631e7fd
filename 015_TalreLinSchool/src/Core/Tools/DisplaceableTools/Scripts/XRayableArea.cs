/*
 * Shows an x-ray view inside a mask. A second camera renders into a screen-sized texture on the
 * mask's material. In every LateUpdate it copies the main camera's position and orthographic size,
 * and the texture scale and offset are set so the mask shows the matching slice of the screen. The
 * stick's switch toggles the XRay2 layer in the camera's culling list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
	/// <summary>
	/// Simple script to handle xray view.
	/// </summary>
	public class XRayableArea : MonoBehaviour
	{
		///<summary> [The camera rendering xrayable elements in xray view.</summary>
		[Tooltip("[The camera rendering xrayable elements in xray view.")]
		[SerializeField] private Camera camera;
		///<summary> [The mask where to display things in xray instead of normal view.</summary>
		[Tooltip("[The mask where to display things in xray instead of normal view.")]
		[SerializeField] private Renderer maskRenderer;
		///<summary> The deeper xray stick.</summary>
		[Tooltip("The deeper xray stick.")]
		[SerializeField] private InteractableStick deeperXrayStick;

		/// <summary>
		/// Only ToggleLayer applies this list to the camera; until then the camera keeps its
		/// serialized culling mask.
		/// </summary>
		List<string> maskLayers = new List<string>() { "XRay", "FullRay" };
		void Start()
		{
			renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
			camera.targetTexture = renderTexture;
			maskRenderer.GetMat().mainTexture = renderTexture;

			// The stick's bool is ignored, so each switch flips XRay2 in or out.
			deeperXrayStick.OnSwitch += (isOn) => ToogleXRay2();
		}
		RenderTexture renderTexture;
		void LateUpdate()
		{
			camera.transform.position = Camera.main.transform.position;
			camera.orthographicSize = Camera.main.orthographicSize;

			UpdateViewport();

			RenderTexture.active = renderTexture;
			camera.Render();
			RenderTexture.active = null;
		}
		void UpdateViewport()
		{
			Vector2 posObject = transform.position;

			Vector2 dimMainCamClipSpace;
			dimMainCamClipSpace.y = Camera.main.orthographicSize * 2.0f;
			dimMainCamClipSpace.x = dimMainCamClipSpace.y * Camera.main.aspect;

			Vector2 maskDimClipSpace = maskRenderer.transform.localScale;
			maskDimClipSpace.x /= dimMainCamClipSpace.x;
			maskDimClipSpace.y /= dimMainCamClipSpace.y;

			Vector2 posMainCamClipSpace = Camera.main.transform.position;
			posMainCamClipSpace.x -= dimMainCamClipSpace.x * 0.5f;
			posMainCamClipSpace.y -= dimMainCamClipSpace.y * 0.5f;

			// With orthographic size 5 and aspect 2 the view is 20 by 10, so a 4 by 2 mask gets a
			// texture scale of (0.2,0.2). With the camera at (0,0), an object at (2,1) gets an
			// offset of (0.6,0.6).
			Vector2 maskPosClipSpace = posObject - posMainCamClipSpace;
			maskPosClipSpace.x /= dimMainCamClipSpace.x;
			maskPosClipSpace.y /= dimMainCamClipSpace.y;

			maskRenderer.GetMat().mainTextureScale = maskDimClipSpace;
			maskRenderer.GetMat().mainTextureOffset = maskPosClipSpace;
		}

		void SetLayers(List<string> _Layers)
		{
			camera.cullingMask = LayerMask.GetMask(_Layers.ToArray());
		}

		void ToggleLayer(string _layer)
		{
			if (!maskLayers.Contains(_layer))
				maskLayers.Add(_layer);
			else
				maskLayers.Remove(_layer);

			SetLayers(maskLayers);
		}

		public void ToogleXRay2()
		{
			ToggleLayer("XRay2");
		}
	}
}
