/*
 * Gathers sushi expression sources, subscribes to each one, and rebuilds the board whenever any
 * source reports a change. A rebuild splits sources by division mode. In each mode it groups
 * nearby sushis that share a factor into one merged expression. It then hands merged and single
 * expressions to the view in one list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
	public class ExpressionBoardController : MonoBehaviour
	{
		[SerializeField] private ExpressionBoardView   expressionBoardView;
		[SerializeField] private float                 mergeDistance = 3;
		
		/// <summary>
		/// Registered sources, free of duplicates and matched one-to-one with the
		/// OnExpressionUpdated subscriptions made in AddExpressionable.
		/// </summary>
		[SerializeField] private List<ISushiExpressionable> expressionablesSources = new List<ISushiExpressionable>();

		public void AddExpressionable(ISushiExpressionable expressionable)
		{
			if (!expressionablesSources.Contains(expressionable))
			{
				expressionablesSources.Add(expressionable);
				expressionable.OnExpressionUpdated += OnExpressionRefreshed;
				RefreshView();
			}
		}

		public void RemoveExpressionable(ISushiExpressionable expressionable)
		{
			if(expressionablesSources.Contains(expressionable))
			{
				expressionablesSources.Remove(expressionable);
				expressionable.OnExpressionUpdated -= OnExpressionRefreshed;
				RefreshView();
			}
		}

		private void OnExpressionRefreshed(IExpressionable expressionable)
		{
			RefreshView();
		}

		/// <summary>
		/// Multiplication-mode expressions come first in the list sent to the view, then
		/// division-mode ones, so a merged group never mixes the two modes.
		/// </summary>
		private void RefreshView()
		{
			var displayablesExpressionables =
				new List<IExpressionable>();

			var multiplicationSourceExpressionables =
				expressionablesSources.Where(exp => !exp.Sushi.DivisionMode).ToList();
			var divisionSourceExpressionables =
				expressionablesSources.Where(exp => exp.Sushi.DivisionMode).ToList();
			
			displayablesExpressionables.AddRange(MergeExpressions(multiplicationSourceExpressionables, false));
			displayablesExpressionables.AddRange(MergeExpressions(divisionSourceExpressionables, true));

			expressionBoardView.DisplayerExpressionables(displayablesExpressionables);
		}

		/// <summary>
		/// Groups grow transitively from each remaining source. Any source that shares the
		/// multiplier or the multiplicand with a group member, and lies closer than mergeDistance
		/// to it, joins the group. So A, B and C all merge when A links to B and B links to C, even
		/// if A and C share nothing.
		/// </summary>
		private List<IExpressionable> MergeExpressions(List<ISushiExpressionable> sushisExpressionables, bool division)
		{
			var displayablesExpressionables = new List<IExpressionable>();

			for (var i = 0; i < sushisExpressionables.Count; i++)
			{
				ISushiExpressionable expressionableSource = sushisExpressionables[i];
				var mergeSushisExpressionables            = new List<ISushiExpressionable>();
				mergeSushisExpressionables.Add(expressionableSource);
				for (var ii = 0; ii < mergeSushisExpressionables.Count; ii++)
				{
					expressionableSource = mergeSushisExpressionables[ii];
					for (var iii = 0; iii < sushisExpressionables.Count; iii++)
					{
						ISushiExpressionable expressionableTest = sushisExpressionables[iii];
						if (mergeSushisExpressionables.Contains(expressionableTest))
							continue;
						// Skips when both factors differ or the gap is at least mergeDistance: 2x3
						// and 2x5 one unit apart merge with mergeDistance 3, while 2x3 and 4x5
						// never do.
						if (expressionableSource.Sushi.Multiplier != expressionableTest.Sushi.Multiplier &&
						    expressionableSource.Sushi.Multiplicand != expressionableTest.Sushi.Multiplicand || SushiUtils.DistanceBeteewnSushis(expressionableSource.Sushi,expressionableTest.Sushi) >= mergeDistance)
							continue;
						mergeSushisExpressionables.Add(expressionableTest);
					}
				}

				if (mergeSushisExpressionables.Count > 1)
				{
					var merger = new SushiArrayExpressionMerger(mergeSushisExpressionables, division);
					displayablesExpressionables.Add(merger);
					// Merged members leave the working list so they are neither grouped again nor
					// added as singles; the decrement revisits index i, which now holds the next
					// unvisited source.
					sushisExpressionables = sushisExpressionables.Except(mergeSushisExpressionables).ToList();
					i--;
				}
			}
			// What remains belongs to no group of two or more and is shown as its own expression.
			displayablesExpressionables.AddRange(sushisExpressionables);

			return displayablesExpressionables;
		}
		
		private void OnDestroy()
		{
			foreach (var exp in expressionablesSources)
			{
				if (exp != null)
				{
					exp.OnExpressionUpdated -= OnExpressionRefreshed;
				}
			}
		}
	}
}
