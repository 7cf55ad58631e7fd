/*
 * Finger or mouse painting on a 512x512 colour signal shown as the texture of a mesh. Drag events
 * turn the pointer position into pixel coordinates and pass the previous and current points to the
 * large-pen or small-pen drawer. These drawers also paint the mirrored or rotated copies chosen by
 * the static symmetry type, using the static colour and pen size. Every stroke step re-uploads the
 * whole signal to the texture. The signal can be sampled down to 16x16 for comparison.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
	public class SymmetryDraw : MonoBehaviour, IBeginDragHandler, IDragHandler
	{
		/// <summary>
		/// Drawing canvas; every pen and symmetry operation writes here.
		/// </summary>
		private SgSignal<Color> m_SignalColor = new SgSignal<Color>(512, 512);
		private Texture2D m_TextureImageToDraw;
		private bool m_MouseIsUp = true;

		[SerializeField] private MeshRenderer m_MeshRenderer;

		private P2i m_LastMousePos;

		[Inject]
		private MultiTouchMgr m_TouchMgr;

		// Use this for initialization
		void Start()
		{
			// The canvas starts white before the first texture upload.
			m_SignalColor.SetAll(Color.white);
			UpdateTexture();
		}

		// Update is called once per frame
		void Update()
		{
		}

		public void OnBeginDrag(PointerEventData pointerEventData)
		{
			// The position is read from Input.mousePosition, not from the event data.
			P2i Pos = PosInImageFromPosInScreen(Input.mousePosition);
			m_LastMousePos = Pos;
			// Passing the same point twice draws a single dot where the drag starts.
			DrawWithSymmetries(m_LastMousePos,m_LastMousePos);
			UpdateTexture();
		}

		public void OnDrag(PointerEventData pointerEventData)
		{
			P2i Pos = PosInImageFromPosInScreen(Input.mousePosition);
			DrawWithSymmetries(m_LastMousePos,Pos);
			m_LastMousePos = Pos;
			UpdateTexture();
		}

		/// <summary>
		/// Fills the canvas with the static background colour published by the colour palette
		/// component.
		/// </summary>
		public void Clear()
		{
			m_SignalColor.SetAll(SymmetryColor.m_CurrentColorBackground);
			UpdateTexture();
        }

		void DrawWithSymmetries(P2i _LastMousePos, P2i _MousePos)
		{
			// Pen sizes 32 and 8 use block stamping at the current point only; size 1 draws a
			// capsule from the last point to the current one.
			int TaillePinceau = SymmetryPen.GetPenSize();
			if (TaillePinceau > 1)
				SymmetryDrawLargePen.DrawPnt(_MousePos, TaillePinceau, m_SignalColor, SymmetryColor.m_CurrentColor, SymmetryType.m_CurrentType);
			else
				SymmetryDrawSmallPen.DrawPnt(_LastMousePos, _MousePos, m_SignalColor, SymmetryColor.m_CurrentColor, SymmetryType.m_CurrentType);

		}


		void UpdateTexture()
		{
			SgColor.TextureFromColor(ref m_TextureImageToDraw, m_SignalColor);
			m_MeshRenderer.material.mainTexture = m_TextureImageToDraw;
		}


		/// <summary>
		/// The point is inside when its world x and y lie within half the mesh scale of the world
		/// origin.
		/// </summary>
		private bool MouseIsInImage(Vector3 PosInScreen)
		{
			var v3Pos = Camera.main.ScreenToWorldPoint(PosInScreen);
			bool xvalid = Mathf.Abs((v3Pos.x / m_MeshRenderer.transform.localScale.x * 2f)) < 1f;
			bool yvalid = Mathf.Abs((v3Pos.y / m_MeshRenderer.transform.localScale.y * 2f)) < 1f;

			return xvalid && yvalid;
		}

		/// <summary>
		/// Maps world position to pixels as half the size plus world/scale*size, assuming the mesh
		/// is centred at the world origin. With scale 10, world x 0 gives 256 and world x 2.5 gives
		/// 384. The result is not clamped.
		/// </summary>
		private P2i PosInImageFromPosInScreen(Vector3 PosInScreen)
		{
			Vector3 v3 = Camera.main.ScreenToWorldPoint(PosInScreen);
			P2i Pos = new P2i();
			Pos.x = m_SignalColor.GetWidth() / 2 + Mathf.RoundToInt((v3.x / m_MeshRenderer.transform.localScale.x * (float)m_SignalColor.GetWidth()));
			Pos.y = m_SignalColor.GetHeight() / 2 + Mathf.RoundToInt((v3.y / m_MeshRenderer.transform.localScale.y * (float)m_SignalColor.GetHeight()));
            return Pos;
		}


		public SymmetryDrawData GetSymmetryData()
		{
			var symmetryData = new SymmetryDrawData();

			// The 16x16 reduction gives 256 colours, which keeps comparisons cheap.
			var reducetedSg = SgTransform.Resize(m_SignalColor, new P2i(16, 16));
			symmetryData.m_Data = new Color[reducetedSg.m_Data.Length];
			for (int i = 0; i < reducetedSg.m_Data.Length; i++)
			{
				symmetryData.m_Data[i] = reducetedSg.m_Data[i];
			}

			return symmetryData;

		}
	}
}
