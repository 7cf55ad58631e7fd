/*
 * Holds the slice-numbers quiz parameters, with helpers that evaluate the target expression, build
 * the tick list for a rod's range and pick a rod prefab enum member. SliceGameAppQuiz reads these
 * properties and rewrites some of them while it builds rods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem;
using TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.Quiz
{
	public class SliceNumbersQuizConfig : ActivityQuizConfig
	{
		public int MinTarget { get; set; }
		public int MaxTarget { get; set; }
		public int MinGradation { get; set; }
		public int MaxGradation { get; set; }
		public string GradationType { get; set; }
		public bool Traits { get; set; }
		public int RodCount { get; set; }
		public string TargetLayout { get; set; }
		public string SizeLayout { get; set; }

		public string ValueExpression { get; set; }

		public string targetUnit { get; set; }
		public string gradationUnit { get; set; }

		public float GetValueFromExpression()
		{
			// ':' is rewritten to '/' so ratios evaluate as division, and the result is converted
			// to float with the invariant culture. A null ValueExpression throws at Replace.
			return Convert.ToSingle(
				new valrovia.Expressions.Expression(ValueExpression.Replace(":", "/")).Evaluate(), 
				CultureInfo.InvariantCulture);
		}

		public List<int> GetGradation(int min, int max)
		{
			// An unknown or null GradationType returns an empty list.
			var gradation = new List<int>();
			switch (GradationType)
			{
				case "All":
					for (int i = min; i <= max; i++)
					{
						gradation.Add(i);
					}
					break;
				case "Extremes":
					gradation.Add(min);
					gradation.Add(max);
					break;
				case "Half":
					gradation.Add(min);
					// (max - min) / 2 is integer division, so for 0..5 the midpoint is 2.
					gradation.Add(min + Mathf.RoundToInt((max - min) / 2));
					gradation.Add(max);
					break;
				case "Quarters":
					gradation.Add(min);
					// Mathf.RoundToInt rounds .5 to even, so quarters of 0..10 are 0, 2, 5, 8 and
					// 10.
					gradation.Add(min + Mathf.RoundToInt((max - min) * 0.25f));
					gradation.Add(min + Mathf.RoundToInt((max - min) / 2));
					gradation.Add(min + Mathf.RoundToInt((max - min) * 0.75f));
					gradation.Add(max);
					break;
				case "Thirds":
					gradation.Add(min);
					// Thirds of 0..10 are 0, 3, 7 and 10.
					gradation.Add(min + Mathf.RoundToInt((max - min) * 0.33333f));
					gradation.Add(min + Mathf.RoundToInt((max - min) * 0.66666f));
					gradation.Add(max);
					break;
				// Each step case counts from min rather than zero, adds only the interior steps,
				// and then adds max even when it is off-step. EachTwo over 1..6 gives 1, 3, 5 and
				// 6.
				case "EachTwo":
					gradation.Add(min);
					for (int i = min; i < max; i += 2)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					gradation.Add(max);
					break;
				case "EachFive":
					gradation.Add(min);
					for (int i = min; i < max; i += 5)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					gradation.Add(max);
					break;
				case "EachThree":
					gradation.Add(min);
					for (int i = min; i < max; i += 3)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					gradation.Add(max);
					break;
				case "EachFour":
					gradation.Add(min);
					for (int i = min; i < max; i += 4)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					gradation.Add(max);
					break;
				case "EachTen":
					gradation.Add(min);
					for (int i = min; i < max; i += 10)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}

					gradation.Add(max);
					break;
				case "EachFifteen":
					gradation.Add(min);
					for (int i = min; i < max; i += 15)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}

					gradation.Add(max);
					break;
				case "EachTwenty":
					gradation.Add(min);
					for (int i = min; i < max; i += 20)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
										
					gradation.Add(max);
					break;
				case "EachFifty":
					gradation.Add(min);
					for (int i = min; i < max; i += 50)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
				
					gradation.Add(max);
					break;
				case "EachHundred":
					gradation.Add(min);
					for (int i = min; i < max; i += 100)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}

					gradation.Add(max);
					break;
				case "EachTwoHundred":
					gradation.Add(min);
					for (int i = min; i < max; i += 200)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					
					gradation.Add(max);
					break;
				case "EachFiveHundred":
					gradation.Add(min);
					for (int i = min; i < max; i += 500)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
										
					gradation.Add(max);
					break;
				case "EachThousand":
					gradation.Add(min);
					for (int i = min; i < max; i += 1000)
					{
						if (i < max && i > min)
						{
							gradation.Add(i);
						}
					}
					
					gradation.Add(max);
					break;
			}

			return gradation;
		}

		public RodPrefabNames GetPrefabName(int value)
		{
			// Enum members are scanned in declaration order. The first whose name contains the
			// digits of value, and contains "Trait" exactly when Traits is on, is returned.
			// Because matching is by substring, 1 also matches any name containing 10.
			var values = Enum.GetValues(typeof(RodPrefabNames));
			foreach (RodPrefabNames rodName in values)
			{
				var rodNameString = rodName.ToString();
				if (!rodNameString.Contains(value.ToString())) continue;
				if (Traits ? !rodNameString.Contains("Trait") : rodNameString.Contains("Trait")) continue;
				return rodName;
			}

			// Falls back to Rod4 when no member matches, whatever the Traits setting.
			return RodPrefabNames.Rod4;
		}
	}
}
