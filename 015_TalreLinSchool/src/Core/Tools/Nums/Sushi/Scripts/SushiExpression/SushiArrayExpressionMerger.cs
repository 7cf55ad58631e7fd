/*
 * Joins several sushi expressions into one sum. Members are ordered left to right by world x once,
 * at construction. The text and position are rebuilt from current values on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
	public class SushiArrayExpressionMerger : IExpressionable
	{
		public string Expression
		{
			get => GetExpression();
		}

		public Vector3 Position
		{
			get => GetPosition();
		}

		public event Action<IExpressionable> OnExpressionUpdated;

		private List<ISushiExpressionable> expressionables;
		private bool                       division;

		public SushiArrayExpressionMerger(IEnumerable<ISushiExpressionable> expressionables, bool division)
		{
			this.expressionables = expressionables.ToList();
			this.expressionables.Sort((x, y) => x.Sushi.transform.position.x.CompareTo(y.Sushi.transform.position.x));
			this.division = division;
		}

		private string GetExpression()
		{
			var str = new StringBuilder();
			for (int i = 0; i < expressionables.Count; i++)
			{
				// With factors 2x3 and 2x5 in multiplication mode, the top row is "2 * 3 + 2 * 5".
				// A line break and "=" follow, then "6 + 10", or "?" for an answer the hider keeps
				// masked.
				if (i < expressionables.Count - 1)
				{
					str.AppendFormat("{0} + ", expressionables[i].ExpressionUp(division));
				}
				else
				{
					str.AppendFormat("{0}\n=", expressionables[i].ExpressionUp(division));
				}
			}

			for (int i = 0; i < expressionables.Count; i++)
			{
				if (i < expressionables.Count - 1)
				{
					str.AppendFormat("{0} + ", expressionables[i].ExpressionDown(division));
				}
				else
				{
					str.AppendFormat("{0}", expressionables[i].ExpressionDown(division));
				}
			}

			return str.ToString();
		}

		private Vector3 GetPosition()
		{
			// Average of the members' centres; the controller builds mergers only for groups of
			// two or more, so the count there is never zero.
			var pos = Vector3.zero;
			foreach (var expressionable in expressionables)
			{
				pos += expressionable.Position;
			}

			pos /= expressionables.Count;
			return pos;
		}
	}
}
