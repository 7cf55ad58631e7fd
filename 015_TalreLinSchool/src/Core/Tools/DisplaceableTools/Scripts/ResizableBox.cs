/*
 * Keeps a box frame sized to a drag handle. Whenever the handle reports a new position,
 * RefreshSize reads the top-right corner, clamps it to minSize and lays out corners, edges and
 * content around a bottom-left origin at local (0,0). SetSize moves the handle from code and goes
 * through the same path. OnSizeChanged fires after each layout and OnCreated once after the first,
 * so listeners added in Awake see a valid BoxSize. When a drag on any edge ends, the Touchable on
 * the TrashAccept found by GetComponentRecu is stopped.
 */
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Poubelle;
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
	public class ResizableBox : MonoBehaviour
	{
		///<summary> The minimal size of the resizable box.</summary>
		[Tooltip("The minimal size of the resizable box.")]
		[SerializeField] private Vector2 minSize = Vector2.one;

		///<summary>Handle to change the size usually on TopRight corner.</summary>
		[Tooltip("Handle to change the size usually on TopRight corner.")]
		[SerializeField] private Dragable resizeHandle;

		///<summary> The top left corner.</summary>
		[Tooltip("The top left corner.")]
		[SerializeField] private Transform topLeft;

		///<summary> The top right corner.</summary>
		[Tooltip("The top right corner.")]
		[SerializeField] private Transform topRight;

		///<summary> The bottom right corner.</summary>
		[Tooltip("The bottom right corner.")]
		[SerializeField] private Transform bottomRight;

		///<summary> \[OPTIONNAL] The bottom left corner. Currently unused.</summary>
		[Tooltip("[OPTIONNAL] The bottom left corner. Currently unused.")]
		[SerializeField] private Transform bottomLeft;

		///<summary> The left edge.</summary>
		[Tooltip("The left edge.")]
		[SerializeField] private Transform left;

		///<summary> The right edge.</summary>
		[Tooltip("The right edge.")]
		[SerializeField] private Transform right;

		///<summary> The top edge.</summary>
		[Tooltip("The top edge.")]
		[SerializeField] private Transform top;

		///<summary> The bottom edge.</summary>
		[Tooltip("The bottom edge.")]
		[SerializeField] private Transform bottom;

		///<summary> The box content (inside its edges).</summary>
		[Tooltip("The box content (inside its edges).")]
		[SerializeField] private Transform content;

		public Dragable[] edgesDragableComponents;

		public event Action<ResizableBox> OnCreated;
		public event Action<ResizableBox> OnSizeChanged;

		/// <summary>
		/// Holds (1,1) until the first RefreshSize in Start.
		/// </summary>
		Vector2 boxSize = Vector2.one;
		public bool isResizeable = true;

		public Vector2 BoxSize { get { return boxSize; } }
		void Start()
		{
			resizeHandle.m_OnNewPos += (Touchable) => RefreshSize();

			foreach (Dragable d in edgesDragableComponents)
			{
				d.m_DraggedEnd += StopDrag;
			}

			//resizeHandle starts at corner
			Vector3 tmpLocal = Vector3.one;
			tmpLocal.z = resizeHandle.transform.localPosition.z;
			resizeHandle.transform.localPosition = tmpLocal;

			RefreshSize();

			if (OnCreated != null)
				OnCreated(this);
		}

		public void SetSize(Vector2 _size)
		{
			if (isResizeable)
			{
				// Ignored when isResizeable is false; the handle gets z -1 whatever its previous
				// depth.
				resizeHandle.transform.localPosition = new Vector3(_size.x, _size.y, -1f);

				RefreshSize();
			}
		}
		void RefreshSize()
		{
			// The clamp works per component: a corner at (0.5, 3) with minSize (1,1) becomes
			// (1,3).
			Vector2 localTopRigthcorner = Vector2.Max(topRight.localPosition, minSize);

			topLeft.localPosition = new Vector3(0, localTopRigthcorner.y);
			bottomRight.localPosition = new Vector3(localTopRigthcorner.x, 0);
			topRight.localPosition = new Vector3(localTopRigthcorner.x, localTopRigthcorner.y);

			left.localPosition = new Vector3(0, localTopRigthcorner.y * 0.5f);
			// Side edges are 0.5 shorter than the side they span. With a corner at (1,3), the left
			// edge sits at (0,1.5) with y scale 2.5, while the top edge has x scale 1 and is
			// centered at (0.5,3).
			left.localScale = new Vector3(1, localTopRigthcorner.y - 0.5f, 1);

			right.localPosition = new Vector3(localTopRigthcorner.x, localTopRigthcorner.y * 0.5f);
			right.localScale = new Vector3(1, localTopRigthcorner.y - 0.5f, 1);

			top.localPosition = new Vector3(localTopRigthcorner.x * 0.5f, localTopRigthcorner.y);
			top.localScale = new Vector3(localTopRigthcorner.x, 1, 1);

			bottom.localPosition = new Vector3(localTopRigthcorner.x * 0.5f, 0);
			bottom.localScale = new Vector3(localTopRigthcorner.x, 1, 1);

			if (content != null)
			{
				content.localScale = new Vector3(localTopRigthcorner.x, localTopRigthcorner.y, 1f);
				// The Vector2 widens to a Vector3 with z 0, so a (1,3) box puts the content at
				// (0.5,1.5,0).
				content.localPosition = localTopRigthcorner * 0.5f;
			}

			boxSize = localTopRigthcorner;
			if (OnSizeChanged != null)
				OnSizeChanged(this);
		}

		void StopDrag()
		{
			// Runs after any edge drag ends; nothing happens when no TrashAccept is found.
			TrashAccept _origine = gameObject.GetComponentRecu<TrashAccept>();
			if(_origine != null)
			{
				_origine.gameObject.GetComponent<Touchable>().Stop();
			}
		}
	}
}
