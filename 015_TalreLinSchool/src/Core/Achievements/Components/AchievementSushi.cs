/*
 * Checks whether the sushi pieces held by the injected ISushiModel express a target arithmetic
 * expression, and builds the achievement's description and spoken prompt from that expression.
 * Evaluate dispatches on SushiExpressionType to one matcher per expression shape. Each matcher
 * reads the sushis afresh, treats a piece as the product Multiplicand × Multiplier, and compares
 * factors in either order. Zenject calls Initialize through IInitializable, and it must run before
 * the description is shown. Expressions are parsed by splitting on '/', '*' or '+' and calling
 * int.Parse, so the string must already have the shape its type expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Core.Tools.Nums.Sushi;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;
using Zenject;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Core.Achievements.Components
{
	public class AchievementSushi : AchievementComponent, IInitializable, IAchievementAudioPlayer, IAchievementEvaluator
	{
		[SerializeField]
		private string expression;
		[SerializeField]
		private Humanizer.DisplayTypeEnum displayType;
		/// <summary>
		/// Target total used by MatchTotalValue and by the description only when expression is
		/// empty.
		/// </summary>
		[SerializeField]
		private int result;
		[SerializeField]
		private SushiExpressionType sushiExpressionType;
		/// <summary>
		/// Source of the sushi pieces; every matcher calls GetSushis on it at evaluation time, so
		/// results follow the current scene.
		/// </summary>
		[Inject]
		private ISushiModel sushiModel;

		public int Result
		{
			get { return result;}
			set { result = value;}
		}
		
		public string Expression
		{
			get { return expression; }
			set { expression = value; }
		}

		public Humanizer.DisplayTypeEnum DisplayType
		{
			get { return displayType; }
			set { displayType = value; }
		}

		public SushiExpressionType SushiExpressionType
		{
			get { return sushiExpressionType; }
			set { sushiExpressionType = value; }
		}

		public bool Evaluate()
		{
			switch (sushiExpressionType)
			{
				case SushiExpressionType.SingleNumber:
					return MatchTotalValue();
				case SushiExpressionType.SimpleMultiplication:
					return MatchTwoFactorMultiplication();
				case SushiExpressionType.SimpleDivision:
					return MatchDivision();
				case SushiExpressionType.SimpleMultiplicationAddition:
					return MatchTwoFactorMultiplicationAddition();
				case SushiExpressionType.ThreeFactorMultiplication:
					return MatchThreeFactorMultiplication();
				default: 
					// Any enum value without a matcher ends evaluation with an ArgumentException
					// instead of returning false.
					throw new ArgumentException("Unexpected error");

			}
		}

		public void Initialize()
		{
			if (!string.IsNullOrEmpty(expression))
			{
				Expression expressionParsed = new Expression(expression);
				// Unknown variables in the expression appear as question marks in the displayed
				// text.
				string expressionText = expressionParsed.Humanize(displayType, null,ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks);
				achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" + expressionText;
			}
			else
			{
				// Without an expression, the target number is appended straight after the
				// localized text, with no line break.
				achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + result;
			}
		}

		
		void IAchievementAudioPlayer.Play()
		{
			// The sentence id is static, so while any instance's sentence is still playing, a new
			// Play from any instance is ignored rather than overlapping it.
			if (NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
			{
				return;
			}
			Expression expressionParsed = new Expression(expression);
			List<string> soundSentence = expressionParsed.ToSoundSentence().ToList();
			numberSoundLastSentenceId = NbrSoundMgr.PlayNumberSentence(soundSentence, NbrSoundMgr.Option.BASE);
		}

		/// <summary>
		/// -1 is the starting id, before anything has played.
		/// </summary>
		private static int numberSoundLastSentenceId = -1;


		/// <summary>
		/// Passes when the sum of Multiplicand * Multiplier over all sushis equals the solved
		/// expression, or result when expression is empty; for example pieces 3x2 and 4x1 total 10.
		/// </summary>
		private bool MatchTotalValue()
		{
			var sushiTotal = 0;
			var desiredTotal = string.IsNullOrEmpty(expression) ? result : (int)EquationQuizUtility.SolveEquation(expression);
			var sushis = sushiModel.GetSushis();
			foreach (var sushi in sushis)
			{
				sushiTotal += sushi.Multiplicand * sushi.Multiplier;
			}
			return desiredTotal == sushiTotal;
		}
		
		private bool MatchDivision()
		{
			// Expects "dividend/divisor"; for 7/2 the quotient is 3 and the remainder 1.
			var splitExpression = expression.Split('/');
			var dividend = int.Parse(splitExpression[0]);
			var divisor = int.Parse(splitExpression[1]);
			var result = dividend / divisor;
			var remainder = dividend % divisor;
			var hasRemainder = remainder != 0;

			var sushis = sushiModel.GetSushis().ToList();

			// A remainder must appear as its own piece, remainder×1 or 1×remainder. For 7/2 a 1×1
			// piece is taken out before the rest is checked, and without one the answer fails.
			if (hasRemainder)
			{
				var remainderSushi = FindDivisionRemainder(sushis, remainder);
				if (remainderSushi != null)
				{
					sushis.Remove(remainderSushi);
					sushis.Clean();
				}
				else
				{
					return false;
				}
			}

			// Three layouts are accepted: one piece divisor×quotient, quotient pieces of
			// divisor×1, or divisor pieces of quotient×1. For 7/2 that means one 2×3, three 2×1,
			// or two 3×1, each in either factor order.
			if (sushis.Count() == 1)
			{
				//once it is cleared from remainders, if 1 remains it should fit with the inverse of division
				var theOnlyOneRemaining = sushis.First();
				return (theOnlyOneRemaining.Multiplicand == divisor && theOnlyOneRemaining.Multiplier == result) 
				       || (theOnlyOneRemaining.Multiplicand == result && theOnlyOneRemaining.Multiplier == divisor);
			}
			else if (sushis.Count() == result)
			{
				foreach (var sushi in sushis)
				{
					if ((sushi.Multiplicand != divisor || sushi.Multiplier != 1) && 
					    (sushi.Multiplicand != 1 || sushi.Multiplier != divisor))
					{
						//if any single does not fit indivdually into the pattern, return false
						return false;
					}
				}
				//every sushi fits individually
				return true;
			}
			else if (sushis.Count() == divisor)
			{
				foreach (var sushi in sushis)
				{
					if ((sushi.Multiplicand != result || sushi.Multiplier != 1) && 
					    (sushi.Multiplicand != 1 || sushi.Multiplier != result))
					{
						//if any single does not fit indivdually into the pattern, return false
						return false;
					}
				}
				//every sushi fits individually
				return true;
			}
			// Any piece count other than 1, the quotient or the divisor fails.
			return false;
		}

		/// <summary>
		/// Returns the first piece equal to remainder×1 or 1×remainder, or null when there is none.
		/// </summary>
		private Sushi FindDivisionRemainder(IEnumerable<Sushi> sushis, int remainder)
		{
			foreach (var sushi in sushis)
			{
				if ((sushi.Multiplier == 1 && sushi.Multiplicand == remainder) || 
				    (sushi.Multiplier == remainder && sushi.Multiplicand == 1))
				{
					return sushi;
				}
			}
			return null;
		}

		private bool DoesExpressionMatchSushi(string expression, Sushi sushi)
		{
			// Expects "a*b" and matches a piece holding those two factors in either order, so
			// "3*4" accepts 3×4 and 4×3. int.Parse tolerates surrounding spaces but throws on any
			// other non-numeric text.
			var splitExpression = expression.Split('*');
			var multiplierFromExpression = int.Parse(splitExpression[0]);
			var multiplicandFromExpression = int.Parse(splitExpression[1]);
			return (sushi.Multiplier == multiplierFromExpression && sushi.Multiplicand == multiplicandFromExpression)
			       || (sushi.Multiplier == multiplicandFromExpression && sushi.Multiplicand == multiplierFromExpression);
		}
		
		private bool MatchTwoFactorMultiplication()
		{
			var sushis = sushiModel.GetSushis();
			
			// Exactly one piece is accepted; two pieces whose products add up to the same value
			// fail.
			return sushis.Count() == 1 && DoesExpressionMatchSushi(expression, sushis.First());
		}

		private bool MatchThreeFactorMultiplication()
		{
			// Expects "a*b*c". When the piece count equals one factor, every piece must hold the
			// other two; for 2*3*4, two pieces of 3×4, three of 2×4 or four of 2×3 all pass.
			var splitExpression = expression.Split('*');
			var firstFactor = int.Parse(splitExpression[0]);
			var secondFactor = int.Parse(splitExpression[1]);
			var thirdFactor = int.Parse(splitExpression[2]);
			var sushis = sushiModel.GetSushis();

			// Counts are compared against the first factor first. Once a count matches, any
			// mismatching piece returns false without trying the later factors.
			if (sushis.Count() == firstFactor)
			{
				var expectedSingleSushiExpression = secondFactor + "*" + thirdFactor;

				foreach (var sushi in sushis)
				{
					if (!DoesExpressionMatchSushi(expectedSingleSushiExpression, sushi))
					{
						return false;
					}
				}

				return true;
			}
			if (sushis.Count() == secondFactor)
			{
				var expectedSingleSushiExpression = firstFactor + "*" + thirdFactor;

				foreach (var sushi in sushis)
				{
					if (!DoesExpressionMatchSushi(expectedSingleSushiExpression, sushi))
					{
						return false;
					}
				}

				return true;
			}
			if (sushis.Count() == thirdFactor)
			{
				var expectedSingleSushiExpression = secondFactor + "*" + firstFactor;

				foreach (var sushi in sushis)
				{
					if (!DoesExpressionMatchSushi(expectedSingleSushiExpression, sushi))
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}
		
		private bool MatchTwoFactorMultiplicationAddition()
		{
			// Only the first two '+'-separated parts are read; a part counts as a multiplication
			// when it contains exactly one '*'.
			string[] expressionParts = expression.Split('+');
			bool firstIsMultiplication = expressionParts[0].Split('*').Count() == 2;
			bool secondIsMultiplication = expressionParts[1].Split('*').Count() == 2;
			var sushis = sushiModel.GetSushis().ToList();
			
			// Two products need exactly two pieces, one per product in either order; any other
			// piece count falls through to false.
			if (firstIsMultiplication && secondIsMultiplication)
			{
				//explicit matching
				if (sushis.Count() == 2)
				{
					var firstSushi = sushis.First();
					var secondSushi = sushis.Last();

					return
						(DoesExpressionMatchSushi(expressionParts[0], firstSushi)
							&& DoesExpressionMatchSushi(expressionParts[1], secondSushi))
						||
						(DoesExpressionMatchSushi(expressionParts[0], secondSushi)
						 && DoesExpressionMatchSushi(expressionParts[1], firstSushi));
				}
			}
			else if (!firstIsMultiplication && !secondIsMultiplication)
			{
				//treat as value
				return MatchTotalValue();
			}
			else
			{
				//one side is a multiplication
				//one side is single number
				Sushi containerSushi = null;
				string noMultiplicationExpression = string.Empty;
				// For "3*4+5" the first piece showing 3×4 is taken as the product side, and the
				// remaining pieces must total 5, for example a single 5×1.
				if (firstIsMultiplication)
				{
					//remove container
					containerSushi = sushis.Where(s => DoesExpressionMatchSushi(expressionParts[0], s)).FirstOrDefault();
					noMultiplicationExpression = expressionParts[1];
				}
				else if (secondIsMultiplication)
				{
					containerSushi = sushis.Where(s => DoesExpressionMatchSushi(expressionParts[1], s)).FirstOrDefault();
					noMultiplicationExpression = expressionParts[0];
				}

				// If no piece matches the product side, the check fails.
				if (containerSushi != null)
				{
					sushis.Remove(containerSushi);
					//evaluate single number as value
					var desiredTotal = (int) EquationQuizUtility.SolveEquation(noMultiplicationExpression);
					var sushiTotal = 0;
					foreach (var sushi in sushis)
					{
						sushiTotal += sushi.Multiplicand * sushi.Multiplier;
					}

					return desiredTotal == sushiTotal;
				}
			}

			return false;
		}
	}
}
