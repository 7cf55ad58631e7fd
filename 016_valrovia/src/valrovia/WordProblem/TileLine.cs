/*
 * List of the tiles on one line. Sort replaces the list with a new one ordered left to right by
 * anchored x, so outside references to the old list do not see the new order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.WordProblem
{
	public class TileLine
	{
		public List<ValueTileBase> list;

		public TileLine()
		{
			list = new List<ValueTileBase>();
		}

		public void Add(ValueTileBase tile)
		{
			list.Add(tile);
		}

		public void Remove(ValueTileBase tile)
		{
			list.Remove(tile);
		}

		public void Sort()
		{
			if (list.Count < 2)
				return;

			list = list.OrderBy(t => t.AnchorPos.x).ToList();
		}
	}
}
