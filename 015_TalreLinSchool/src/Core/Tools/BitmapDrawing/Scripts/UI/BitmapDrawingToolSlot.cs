/*
 * Clickable slot that displays a drawing texture and raises Clicked with itself, so one listener
 * can tell which slot was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
	public class BitmapDrawingToolSlotEvent : UnityEngine.Events.UnityEvent<BitmapDrawingToolSlot> { }

	public class BitmapDrawingToolSlot : MonoBehaviour
	{
		[SerializeField] private RawImage image;
		[SerializeField] private Button button;

		public BitmapDrawingToolSlotEvent Clicked = new BitmapDrawingToolSlotEvent();


		private void Awake()
		{
			button.onClick.AddListener(OnButtonClicked);
		}

		/// <summary>
		/// The texture is only shown; nothing here destroys it.
		/// </summary>
		public void SetTexture(Texture2D newDrawing)
		{
			image.texture = newDrawing;
		}

		private void OnButtonClicked()
		{
			Clicked.Invoke(this);
		}

		/// <summary>
		/// Unhooks the listener added in Awake.
		/// </summary>
		private void OnDestroy()
		{
			button.onClick.RemoveListener(OnButtonClicked);
		}

	}
}
