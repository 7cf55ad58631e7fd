/*
 * Drawing area that reports its center, bottom-left corner and size as Vector2 values and accepts
 * a texture to draw.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
    public interface IBitmapDrawingArea
    {
		Vector2 center { get; }
        Vector2 bottomLeft { get; }
        Vector2 size { get; }

		void SetTexture(Texture textureImageToDraw);
	}
}
