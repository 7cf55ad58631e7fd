/*
 * Passes when the coins lying loose in the scene add up to exactly m_PriceTarget.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
	public class AchievementBigMoney : AchievementComponent, IAchievementEvaluator
	{
		[SerializeField]
		private int m_PriceTarget;

		public bool Evaluate ()
		{
			var coins = FindObjectsOfType<ValuableCoins>();
			var price = 0;
			for (int i = 0; i < coins.Length; i++) {
				// Coins that have a parent are skipped, and each loose coin's Value is rounded to
				// the nearest int before it is summed.
				if (coins[i].transform.parent == null)
					price += Mathf.RoundToInt(coins[i].Value);
			}
			return price == m_PriceTarget;
		}
	}
}
