/*
 * Describes the bee model: it takes the name "Bees", loads its model from its path at
 * construction, and gives a golden yellow colour.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BeeModel : BkModelBase
	{
		//---------------------
		// Constructor
		public BeeModel()
		{
			// Model
			m_ModelNameStr = "Bees";

			FindModel( GetModelPath() );
		}

		public override Color	GetColor()
		{
			return new Color( 1 , 0.8235294f , 0 );
		}

		public override string	GetModelPath()
		{
			return "BasketTypeModel/Bees";
		}
	}
}
