/*
 * Shows each expression in a pooled UI Text, creating texts on demand, and slides each one
 * sideways to line up with its expression's world position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
	public class SushiArrayBoardView : ExpressionBoardView
	{
		[SerializeField] private List<Text> textpool = new List<Text>();
		[Inject]         private DiContainer instantiator;

		[SerializeField] private Text textPrefab;

		[SerializeField] private RectTransform textContainer;

		[SerializeField] private Camera camera;

		public override void DisplayerExpressionables(List<IExpressionable> expressionables)
		{
			foreach (var text in textpool)
			{
				text.text = "";
			}

			// The pool only grows; texts past the current count keep the empty string set just
			// above.
			for (var i = textpool.Count; i < expressionables.Count; i++)
			{
				var t = instantiator.InstantiatePrefabForComponent<Text>(textPrefab, textContainer);
				textpool.Add(t);
			}

			for (int e = 0; e < expressionables.Count; e++)
			{
				textpool[e].text = expressionables[e].Expression;
				var  pos               = Vector2.zero;
				// The world point is projected to the screen and then into the container's local
				// space, using the same camera both times.
				var  screenPointWorld  = RectTransformUtility.WorldToScreenPoint(camera, expressionables[e].Position);

				RectTransformUtility.ScreenPointToLocalPointInRectangle(textContainer, screenPointWorld, camera, out pos);
				// Only x follows the expression; keeping the text's current local y leaves it on
				// its row.
				pos.y                        = textpool[e].rectTransform.localPosition.y;
				textpool[e].rectTransform.localPosition = pos;
			}
		}
	}
}
