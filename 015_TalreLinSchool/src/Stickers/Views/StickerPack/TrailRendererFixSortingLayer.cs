using UnityEngine;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	/// <summary>
	/// Forces the trail's sorting layer at start so it draws in the viewer's layer.
	/// </summary>
	public class TrailRendererFixSortingLayer : MonoBehaviour
	{
		[SerializeField]
		private string layerName;

		[SerializeField]
		private int layerOrder;

		private void Start()
		{
			// Fix sorting layer and order for Trail worm in StickerPackViewer
			var worm = GetComponent<TrailRenderer>();

			worm.sortingLayerName = layerName;
			// The order is fixed at 2; the serialized layerOrder field is not applied.
			worm.sortingOrder = 2;
		}
	}
}
