/*
 * Lets coin valuables stack onto one another. Another coin joins only if it has the same Devise,
 * both sides hold exactly one child, and their first coin values match. Joining forces the
 * newcomer's value to zero and plays a sound, and detaching gives the coin back the stack's first
 * coin value. The label shows the summed value times m_Factor.
 */
using UnityEngine;
using System.Linq;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
	public class CoinsAggregate : ValuablesAggregate
	{
		private bool TestCoin( ValuableCoins _coin )
		{
			bool result = true;
			// Each later check runs only if all the earlier ones passed.
			result &= _coin.Devise == this.GetValuableCoins().Devise;

			if ( result )
			{
				result &= _coin.LChild.Count == 1;
			}

			if ( result )
			{
				result &= this.GetValuableCoins().LChild.Count == 1;
			}

			if ( result )
			{
				result &= _coin.LCoins[0] == this.GetValuableCoins().LCoins[0];
			}
			return result;
		}

		protected override bool CanAggregate(ValuablesAggregate otherObject)
		{
			return base.CanAggregate(otherObject) && otherObject.ValuableObj is ValuableCoins && TestCoin((ValuableCoins)otherObject.ValuableObj);
		}

		protected override void OnAggregate( ValuablesAggregate otherCoin )
		{
			((ValuableCoins)otherCoin.ValuableObj).ForceValue(0);
			SoundMgr.PlaySoundOnCam( "Sounds/coin_touch" , 0.5f );
		}
		protected override void DetachObject(Valuable obj)
		{
			base.DetachObject(obj);
			var coins = (ValuableCoins)obj;
			coins.ForceValue(GetValuableCoins().LCoins[0]);
		}
		protected override void RefreshValue()
		{
			base.RefreshValue();
			m_TextValue.text = (GetValuableCoins().Value * m_Factor).ToString();
		}
		protected override float SumValue()
		{
			decimal sum = GetCoinSum(GetValuableCoins());
			this.m_LSubObjects.ForEach((x) => { sum += GetCoinSum(x as ValuableCoins); });
			// Summing in decimal and rounding to two places keeps cent values exact, e.g. 0.1 +
			// 0.2 gives 0.30 before the cast back to float.
			sum = System.Math.Round(sum, 2);
			return (float)sum;
		}

		private decimal GetCoinSum(ValuableCoins coin)
		{
			return coin.LCoins.Sum(x => (decimal)x);
		}

		private ValuableCoins GetValuableCoins()
		{
			return (ValuableCoins)ValuableObj;
		}
	}
}
