/*
 * Six sides a tile link can use: left, right, and four corners.
 */
namespace VALROVIA.WordProblem{
	public enum LinkTileSide{
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}
}
