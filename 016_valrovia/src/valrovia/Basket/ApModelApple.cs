/*
 * Describes the apple model: it takes the name "Apple", loads its model from its path at
 * construction, and gives a red colour with a lighter variant.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class ApModelApple : BkModelBase
	{
		public ApModelApple()
		{
			// Model
			m_ModelNameStr = "Apple";

			FindModel( GetModelPath() );
		}

		public override Color	GetColor()
		{
			return new Color( 1 , 0.3f , 0.3f );
		}

		public override Color	GetColorLight()
		{
			return new Color( 1 , 0.5f , 0.5f );
		}

		public override string	GetModelPath()
		{
			return "BasketTypeModel/Apple";
		}
	}
}
