/*
 * Geometry and value helpers for sushi arrays: splitting one sushi into two clones at a grid line,
 * measuring the gap between two sushis for expression merging, and summing array areas. The cut
 * helpers build both pieces through the given instantiator and parent them under the source's
 * parent; the source itself is left in place.
 */
using VALROVIA.Core.Math;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
	public static class SushiUtils
	{
		public static void CutHorizontaly(Sushi sushiSource, int cutValue, out Sushi newSushi1, out Sushi newSushi2, IInstantiator instantiator)
		{
			var sushiInitialPosition = sushiSource.transform.position;
			var sushiFinalPosition   = sushiSource.transform.position + new Vector3(0, cutValue, 0);

			var cutValue1 = cutValue;
			// IsVertical decides which factor is split. A non-vertical sushi with multiplier 4 and
			// multiplicand 6, cut at 2, gives pieces 4x2 and 4x4, the second placed 2 units
			// higher.
			var cutValue2 = sushiSource.IsVertical ? sushiSource.Multiplier - cutValue : sushiSource.Multiplicand - cutValue;

			newSushi1 = instantiator.InstantiatePrefabForComponent<Sushi>(sushiSource.gameObject);
			newSushi1.SetIsVertical(sushiSource.IsVertical);
			if (sushiSource.IsVertical)
			{
				newSushi1.SetValues(cutValue1, sushiSource.Multiplicand);
			}
			else
			{
				newSushi1.SetValues(sushiSource.Multiplier, cutValue1);
			}

			newSushi1.transform.position = sushiInitialPosition;
			newSushi1.transform.SetParent(sushiSource.transform.parent);

			newSushi2 = instantiator.InstantiatePrefabForComponent<Sushi>(sushiSource.gameObject);
			newSushi2.SetIsVertical(sushiSource.IsVertical);
			if (sushiSource.IsVertical)
			{
				newSushi2.SetValues(cutValue2, sushiSource.Multiplicand);
			}
			else
			{
				newSushi2.SetValues(sushiSource.Multiplier, cutValue2);
			}

			newSushi2.transform.position = sushiFinalPosition;
			newSushi2.transform.SetParent(sushiSource.transform.parent);
		}

		public static void CutVerticaly(Sushi sushiSource, int cutValue, out Sushi newSushi1, out Sushi newSushi2, IInstantiator instantiator)
		{
			var sushiInitialPosition = sushiSource.transform.position;
			var sushiFinalPosition   = sushiSource.transform.position + new Vector3(cutValue, 0, 0);

			var cutValue1 = cutValue;
			// Splits the other factor from CutHorizontaly: a non-vertical 4x6 cut at 1 gives 1x6
			// and 3x6, the second moved 1 unit right.
			var cutValue2 = sushiSource.IsVertical ? sushiSource.Multiplicand - cutValue : sushiSource.Multiplier - cutValue;

			newSushi1 = instantiator.InstantiatePrefabForComponent<Sushi>(sushiSource);
			if (sushiSource.IsVertical)
			{
				newSushi1.SetValues(sushiSource.Multiplier, cutValue1);
			}
			else
			{
				newSushi1.SetValues(cutValue1, sushiSource.Multiplicand);
			}

			newSushi1.transform.position = sushiInitialPosition;
			newSushi1.transform.SetParent(sushiSource.transform.parent);

			newSushi2 = instantiator.InstantiatePrefabForComponent<Sushi>(sushiSource.gameObject);
			if (sushiSource.IsVertical)
			{
				newSushi2.SetValues(sushiSource.Multiplier, cutValue2);
			}
			else
			{
				newSushi2.SetValues(cutValue2, sushiSource.Multiplicand);
			}

			newSushi2.transform.position = sushiFinalPosition;
			newSushi2.transform.SetParent(sushiSource.transform.parent);
		}

		/// <summary>
		/// Width is the multiplicand and height the multiplier, centred half a unit left of the
		/// transform.
		/// </summary>
		public static Rect GetSushiRect(Sushi sushi)
		{
			return new Rect()
			{
				center = sushi.transform.position + new Vector3(-0.5f, 0, 0),
				width = sushi.Multiplicand,
				height = sushi.Multiplier
			};
		}

		/// <summary>
		/// Smallest RectUtil.DistToRect value from the first sushi's rect to each of the second
		/// rect's four corners; the first is measured as a rect, the second only by its corners.
		/// </summary>
		public static float DistanceBeteewnSushis(Sushi sushi1, Sushi sushi2)
		{
			var rect  = GetSushiRect(sushi1);
			var rect2 = GetSushiRect(sushi2);

			var distance = Mathf.Min(Mathf.Min(Mathf.Min(RectUtil.DistToRect(rect, rect2.min),
				                                   RectUtil.DistToRect(rect, rect2.max)),
				                         RectUtil.DistToRect(rect, new Vector2(rect2.xMin, rect2.yMax))),
				RectUtil.DistToRect(rect, new Vector2(rect2.xMax, rect2.yMin)));
			return distance;
		}

		/// <summary>
		/// Total dot count of all models: 2x3 and 4x1 give 10, and an empty list gives 0.
		/// </summary>
		public static int EvaluateSushis(List<SushiModel> sushis)
		{
			var actualValue = 0;
			foreach (var sushiModel in sushis)
			{
				actualValue += sushiModel.dimensionX * sushiModel.dimensionY;
			}

			return actualValue;
		}
	}
}
