/*
 * Shows a resizable window that displays what a second camera sees. The camera renders into a
 * screen-sized texture, and the window quad sets that texture's offset and scale so it shows only
 * the part of the view it covers. Its culling mask decides which layers appear. Dragging the
 * corner handle m_Tch resizes the quad and moves its corners, borders, buttons and fitted boxes.
 * When writing is enabled, drags on the screen draw line trails. Start must run first: it builds
 * the texture and hooks up the touch events, and LateUpdate then follows the main camera and
 * renders each frame.
 */
using UnityEngine;
using VALROVIA.Core;
using Zenject;
using System;
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.OldScanner
{
	[Obsolete("Scanner is deprecated, please use ResizableBox composed with XRayableArea instead.")]
	public class Scanner : MonoBehaviour
	{
		[Inject]
		private IInstantiator								instantiator;
		[Inject]
		private MultiTouchMgr								m_TchMgr;

		[SerializeField]
		private Camera										m_Cam;

		[SerializeField]
		private Renderer									m_Screen;

		[SerializeField]
		private RendererAnchor								m_AnchorScreen;

		[SerializeField]
		private GameObject									m_RootScreen;

		[SerializeField]
		private Touchable									m_Tch;

		[SerializeField]
		private GameObject									m_CornerUL;

		[SerializeField]
		private GameObject									m_CornerUR;

		[SerializeField]
		private GameObject									m_CornerDR;

		[SerializeField]
		private Renderer 									m_BorderL;

		[SerializeField]
		private Renderer 									m_BorderR;

		[SerializeField]
		private Renderer 									m_BorderU;

		[SerializeField]
		private Renderer 									m_BorderD;

		[SerializeField]
		private GameObject									m_LevierXray2;

		[SerializeField]
		private List<BoxFit>								m_LBxFit;

		private RenderTexture								m_RndTex;

		/// <summary>
		/// Lists the layers shown through the window. The camera keeps its inspector mask until the
		/// first toggle, which pushes this entire list as the culling mask.
		/// </summary>
		private List<string>								m_LMaskLayers = new List<string>{"XRay", "FullRay"};



		[SerializeField]
		private BoxCollider 								m_ScreenCollider;

		public bool 										m_WriteEnabled;

		[SerializeField]
		private GameObject 									m_RootWrite;

		[SerializeField]
		private Touchable 									m_ScreenTch;

		[SerializeField]
		private LineRenderer 								m_TrailPrefab;

		[SerializeField]
		private List<LineRenderer>							m_LTrails = new List<LineRenderer>();

		private LineRenderer 								m_CurrenBrush;

		[SerializeField]
		private GameObject									m_RootBrush;

		/// <summary>
		/// Holds the points of the stroke being drawn; they are cleared at each new stroke and
		/// re-sent in full on every drag.
		/// </summary>
		private  List<Vector3> 								m_LPts = new List<Vector3>();

		[SerializeField]
		private GameObject 									m_BTClear;

		[SerializeField]
		private Touchable 									m_TchClear;

		// Use this for initialization
		void Start () 
		{
			Vector2 size = Vector2.zero;
			size.x = Screen.width;
			size.y = Screen.height;

			// The texture matches the screen in pixels, so Compute can map the quad's share of the
			// main camera view straight to texture coordinates.
			m_RndTex = new RenderTexture((int)size.x,(int)size.y,0);


			m_Cam.targetTexture = m_RndTex;

			m_Tch.m_Dragged += RefreshSize;
			m_Tch.m_DraggedEnd += RefreshSize;
			m_Screen.GetMat().mainTexture = m_RndTex;
			Vector3 tmpPos = m_Tch.transform.localPosition;
			// The handle starts at local (1, 1), so the first RefreshSize gives a 1×1 quad.
			tmpPos.x = 1;
			tmpPos.y = 1;
			m_Tch.transform.localPosition = tmpPos;
			RefreshSize();

			m_ScreenTch.m_DraggedStart 	+= StartDrawing;
			m_ScreenTch.m_Dragged 		+= Drawing;
			m_ScreenTch.m_TouchUp 		+= EndDrawing;

			m_TchClear.m_TouchDown += () =>
			{
				// The clear button deletes every child of m_RootWrite.
				m_RootWrite.ClearAllChild();
			};
		}
		
		// Update is called once per frame
		void Update () 
		{
			// Rebuilt when the screen size changes; the old texture is released here.
			if(Screen.width != m_RndTex.width ||
			   Screen.height != m_RndTex.height)
			{
				m_Cam.targetTexture = null;
				m_RndTex.Release();
				Destroy(m_RndTex);
				m_RndTex = new RenderTexture(Screen.width,Screen.height,0);


				m_Cam.targetTexture = m_RndTex;
				
				m_Screen.GetMat().mainTexture = m_RndTex;

				Debug.Log ("Screen Resize");
			}
		}

		void LateUpdate()
		{
			// This copies the main camera's position and zoom so both cameras frame the same world
			// area. Running it in LateUpdate picks up camera movement made earlier in the frame.
			m_Cam.transform.position = Camera.main.transform.position;
			m_Cam.orthographicSize = Camera.main.orthographicSize;

			Compute();

			m_RootWrite.transform.position = transform.position;
		}

		public void SetSize(Vector2 _size)
		{
			// RefreshSize measures handle minus root, so the handle's local x and y become the
			// quad size.
			m_Tch.transform.localPosition = new Vector3(_size.x,_size.y,-1);
			RefreshSize();
		}

		private void RefreshSize()
		{
			// The quad's scale is the offset from root to handle. For example, a handle at root +
			// (4, 3) gives a 4×3 quad, and every corner, border and button below is placed from
			// that.
			Vector3 size = m_Tch.transform.position - m_RootScreen.transform.position;
			size.z = 1;
			m_Screen.transform.localScale = size;

			m_AnchorScreen.Compute();

			m_CornerUL.transform.localPosition = new Vector3(0,m_Screen.transform.localScale.y,-1);
			m_CornerDR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x,0,-1);
			m_CornerUR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x,m_Screen.transform.localScale.y,-1);


			m_BorderL.transform.localPosition = new Vector3(0,m_Screen.transform.localScale.y * 0.5f ,-0.5f);
			// The side borders are 0.5 shorter than the quad height.
			m_BorderL.transform.localScale = new Vector3(1,m_Screen.transform.localScale.y - 0.5f,1);
			
			m_BorderR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x,m_Screen.transform.localScale.y * 0.5f ,-0.5f);
			m_BorderR.transform.localScale = new Vector3(1,m_Screen.transform.localScale.y - 0.5f,1);
			
			m_BorderU.transform.localPosition = new Vector3(m_Screen.transform.localScale.x * 0.5f,m_Screen.transform.localScale.y,-0.5f);
			m_BorderU.transform.localScale = new Vector3(m_Screen.transform.localScale.x,1,1);	
			
			m_BorderD.transform.localPosition = new Vector3(m_Screen.transform.localScale.x * 0.5f,0,-0.5f);
			m_BorderD.transform.localScale = new Vector3(m_Screen.transform.localScale.x,1,1);	

			// The fitted boxes are refit after each resize so their colliders follow the new
			// layout.
			for(int i = 0; i < m_LBxFit.Count;i++)
			{
				m_LBxFit[i].Compute();
			}

			m_LevierXray2.transform.localPosition = new Vector3(m_Screen.transform.localScale.x,0.5f,0);

			m_BTClear.transform.localPosition = new Vector3(0.5f,m_Screen.transform.localScale.y,0);
		}

		/// <summary>
		/// This works out which part of the full-screen texture lies under the quad. For example,
		/// with orthographic size 5 and aspect 1.6 the view is 16×10, so a 4×3 quad gets texture
		/// scale (0.25, 0.3). With the root at (2, 1) and the camera at (0, 0), the bottom-left
		/// corner is (-8, -5), which gives offset (10/16, 6/10) = (0.625, 0.6).
		/// </summary>
		private void Compute()
		{
			Vector3 pos = m_RootScreen.transform.position;

			Vector2 cam = Vector2.zero;
			cam.y = Camera.main.orthographicSize * 2;
			cam.x = cam.y * Camera.main.aspect;

			Vector2 size = m_Screen.transform.localScale;
			
			size.x /= cam.x;
			size.y /= cam.y;

			m_Screen.GetMat().mainTextureScale = size;

			Vector2 posDown =  Camera.main.transform.position;
			posDown.x -= cam.x * 0.5f;
			posDown.y -= cam.y * 0.5f;

			Vector2 textureOffset = Vector2.zero;
			textureOffset.x = pos.x - posDown.x;
			textureOffset.y = pos.y - posDown.y;

			textureOffset.x /= cam.x;
			textureOffset.y /= cam.y;

			m_Screen.GetMat().mainTextureOffset = textureOffset;

			// The camera is rendered by hand into the texture each LateUpdate, after the offset
			// and scale are set.
			RenderTexture.active = m_RndTex;
			m_Cam.Render();
			RenderTexture.active = null;
		}


		public void SetLayers(List<string> _Layers)
		{
			m_Cam.cullingMask = LayerMask.GetMask(_Layers.ToArray());
		}

		/// <summary>
		/// Toggling the same layer twice restores the previous mask.
		/// </summary>
		public void ToggleLayer(string _layer)
		{
			if(!m_LMaskLayers.Contains(_layer))
			{
				m_LMaskLayers.Add(_layer);
			}
			else
			{
				m_LMaskLayers.Remove(_layer);
			}

			SetLayers(m_LMaskLayers);
		}

		public void ToogleXRay(bool _value)
		{
			ToggleLayer("XRay");
		}

		public void ToogleXRay2(bool _value)
		{
			ToggleLayer("XRay2");
		}

		private void StartDrawing()
		{
			if(m_WriteEnabled )
			{
				// Each stroke gets its own LineRenderer under m_RootBrush on the XRay layer, so it
				// shows only while XRay is in the mask.
				m_CurrenBrush = instantiator.InstantiatePrefabForComponent<LineRenderer>(m_TrailPrefab);
				m_CurrenBrush.transform.parent = m_RootBrush.transform;
				m_CurrenBrush.transform.position = Vector3.zero;
				m_CurrenBrush.gameObject.layer = LayerMask.NameToLayer("XRay");

				m_LTrails.Add(m_CurrenBrush);

				m_LPts.Clear();
				m_LPts.Add(GetPos());
			}
		}

		private void Drawing()
		{
			if(m_WriteEnabled )
			{
				m_LPts.Add(GetPos());

				// Every drag event appends one point and uploads the whole point list again.
				m_CurrenBrush.SetVertexCount(m_LPts.Count);
				m_CurrenBrush.SetPositions(m_LPts.ToArray());
			}
		}

		private void EndDrawing()
		{
			// This only drops the reference; the finished trail stays in the scene.
			m_CurrenBrush = null;
		}

		Vector3 GetPos()
		{
			Vector3 pos = m_Cam.ScreenToWorldPoint(m_TchMgr.MousePosition());
			pos = transform.InverseTransformPoint(m_ScreenTch.GetMyTouchPosition());
			pos = m_Cam.ScreenToWorldPoint(pos);
			pos.z = -1;
			return pos;
		}

		public void ClearScreen()
		{
			m_RootWrite.ClearAllChild();
			m_LPts.Clear();
			m_CurrenBrush = null;
		}

		/// <summary>
		/// The screen collider is enabled only while writing, so the screen gets drag events only
		/// then; turning writing off also abandons any stroke in progress.
		/// </summary>
		public void SetArdoise(bool _value)
		{
			m_WriteEnabled = _value;
			m_ScreenCollider.enabled = _value;

			if(!_value)
			{
				m_LPts.Clear();
				m_CurrenBrush = null;
			}
		}
	}
}
