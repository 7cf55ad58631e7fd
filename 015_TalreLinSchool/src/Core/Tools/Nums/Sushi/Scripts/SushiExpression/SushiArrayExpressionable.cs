/*
 * Wraps one sushi as a displayable expression. It raises OnExpressionUpdated when the sushi's
 * values change, when either hider view changes visibility, or when the sushi is dragged, so
 * listeners redraw. The text is built on demand from the sushi's current factors and the hider
 * that matches the requested mode.
 */
using System;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
	public class SushiArrayExpressionable : MonoBehaviour , ISushiExpressionable
	{
		public event Action<IExpressionable> OnExpressionUpdated;

		[SerializeField] private Sushi sushi;
		
		[SerializeField] private View multiplicationHiderView;
		[SerializeField] private View divisionHiderView;
		[SerializeField] private Dragable dragable;

		public string Expression
		{
			get => GetExpression();
		}

		public Vector3 Position
		{
			get => GetCenterPosition();
		}

		public Sushi Sushi
		{
			get => sushi;
		}

		void Awake()
		{
			sushi.OnValueChange                 += OnValueChange;
			multiplicationHiderView.OnVisibleChange += OnHiderViewChange;
			divisionHiderView.OnVisibleChange       += OnHiderViewChange;
			dragable.m_Dragged                      += OnDrag;
		}

		private void OnValueChange(int multipler, int multiplcand)
		{
			OnExpressionUpdated?.Invoke(this);
		}

		private void OnHiderViewChange(IView view)
		{
			OnExpressionUpdated?.Invoke(this);
		}

		private void OnDrag()
		{
			OnExpressionUpdated?.Invoke(this);
		}

		private string GetExpression()
		{
			return GetExpression(sushi.DivisionMode);
		}

		/// <summary>
		/// Offset from the sushi's transform to the middle of its array: a multiplicand of 4 and a
		/// multiplier of 2 give (1.5, 1, 0).
		/// </summary>
		private Vector3 GetCenterPosition()
		{
			return sushi.transform.position +
			       new Vector3((sushi.Multiplicand * 0.5f - 0.5f), (sushi.Multiplier * 0.5f), 0);
		}

		public string GetExpression(bool division)
		{
			// Example: "3 * 4" on the first line and "= 12" on the second.
			string str = $"{ExpressionUp(division)}\n";
			str += $"= {ExpressionDown(division)}";
			return str;
		}

		/// <summary>
		/// With multiplier 3 and multiplicand 4, division gives "12 / 3" and multiplication gives
		/// "3 * 4".
		/// </summary>
		public string ExpressionUp(bool division)
		{
			var str = "";
			if (division)
			{
				str = $"{sushi.Multiplicand * sushi.Multiplier} / {sushi.Multiplier}";
			}
			else
			{
				str = $"{sushi.Multiplier} * {sushi.Multiplicand}";
			}

			return str;
		}

		/// <summary>
		/// While the hider for the mode is visible, the answer becomes "?" unless a factor is 1.
		/// The division answer is the multiplicand, so 12 / 3 shows 4.
		/// </summary>
		public string ExpressionDown(bool division)
		{
			var str = "";
			if (division)
			{
				if (divisionHiderView.Visible)
				{
					str = sushi.Multiplicand == 1 || sushi.Multiplier == 1 ? sushi.Multiplicand.ToString() : "?";
				}
				else
				{
					str = sushi.Multiplicand.ToString();
				}
			}
			else
			{
				if (multiplicationHiderView.Visible)
				{
					str = sushi.Multiplicand == 1 || sushi.Multiplier == 1
						? (sushi.Multiplicand * sushi.Multiplier).ToString()
						: "?";
				}
				else
				{
					str = (sushi.Multiplicand * sushi.Multiplier).ToString();
				}
			}

			return str;
		}

		private void OnDestroy()
		{
			if (sushi)
			{
				sushi.OnValueChange -= OnValueChange;
			}

			if (multiplicationHiderView)
			{
				multiplicationHiderView.OnVisibleChange -= OnHiderViewChange;
			}

			if (divisionHiderView)
			{
				divisionHiderView.OnVisibleChange -= OnHiderViewChange;
			}

			if (dragable)
			{
				dragable.m_Dragged -= OnDrag;
			}
		}
	}
}
