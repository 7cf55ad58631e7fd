/*
 * Basket item whose model name is "Bees" and which adds no other behaviour.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BeeItem : BkItemBase
	{
		// Method
		public override string	GetModelNameStr()
		{
			return "Bees";
		}
	}
}
