/*
 * Declares geometry board options: a flags enum of shape kinds, board layouts, map anchoring,
 * board move modes and, in a nested namespace, a resolution mode. Shape kinds are combined with
 * bitwise or and tested with and.
 */
using System;
namespace VALROVIA.GeometryBoard
{
	[Flags]
	public enum GeometryTypes
	{
		// Not shape : 0
		None = 0,

		// Triangle : 1 | 2 | 4 | 8 | 16
		TriangleRightAngle = 1 << 0,
		TriangleAcute = 1 << 1,
		TriangleObtuse = 1 << 2,
		TriangleIsosceles = 1 << 3,
		TriangleEquilateral = 1 << 4,
		/// <summary>
		/// Triangle is 1|2|4|8|16 = 31, so (shape &amp; Triangle) != 0 holds for any triangle kind.
		/// </summary>
		Triangle = TriangleRightAngle | TriangleAcute | TriangleObtuse | TriangleIsosceles | TriangleEquilateral,

		// Shape : 64
		Square = 1 << 6,

		// Shape only : 128| 256| 192
		Rectangle = 1 << 7,
		/// <summary>
		/// 64|128 = 192, so a test against this value matches squares and rectangles alike.
		/// </summary>
		RectangleWithSquare = Square | Rectangle,
		/// <summary>
		/// Quadrilateral below ORs this 256 with the 192 above, so a test against it matches every
		/// four-sided kind.
		/// </summary>
		QuadrilateralNoRectangle = 1 << 8,

		// Shape : 448
		Quadrilateral = QuadrilateralNoRectangle | RectangleWithSquare,

		// Shape : 512 | 1024
		Pentagon = 1 << 9,
		Hexagon = 1 << 10,
	}

	public enum BoardyTypes
	{
		Square,
		Circle,
		Triangle,
		Isometric
	}

	public enum MapMode
	{
		Pivot,
		Center
	}

	public enum MoveBoardModes
	{
		Move,
		Scale
	}

	namespace Extentions
	{
		/// <summary>
		/// This is declared in the nested namespace VALROVIA.GeometryBoard.Extentions.
		/// </summary>
		public enum ResolutionMode
		{
			None,
			PerSegment,
			PerLine
		}
	};
}
