/*
 * Sets up the model registry and opens the shared BkBasket2 instance for one exercise. Each Open
 * call asks the basket to open, then selects the model and loads the first operand into the
 * current counter. It hands the option to the addition or subtraction open only after those steps.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkBasket
	{
		public	BkBasket()
		{
			// The registry is created before any model is added, so the coin and apple models are
			// always present.
			BkModelBk.Create();

			BkModelBk.AddModel( new TsModelCoin() );
			BkModelBk.AddModel( new ApModelApple() );
		}

		public void	AddModel( BkModelBase _Model )
		{
			BkModelBk.AddModel( _Model );
		}

		public	void	ChangeSound( string _Tag , string _FileName )
		{
			if ( BkBasket2.Inst != null && BkBasket2.Inst.m_BkSoundMgr != null )
				BkBasket2.Inst.m_BkSoundMgr.ChangeSound( _Tag , _FileName );
		}

		public	void	OpenAddition( int number1 , int number2 , BkOption _Option )
		{
			string	InitModelName = _Option.m_ModelName;
			// First Open Basket (must be done before next part)
			BkBasket2.Inst.AskToOpen();
			// SetModel
			BkBasket2.Inst.SetCurrentModel( InitModelName );

			// Fill Card
			BkCounter	Counter = BkBasket2.Inst.GetCurrentCounter();
			Counter.SetNb( number1 );
			Counter.ClearNbUnknown();
			int	Power	= 1;
			int NbFigure = BkMathFunc.GetNbFigure( number2 );
			// Splits number2 into digits, lowest power first: 305 gives 5 at power 0, 0 at power 1
			// and 3 at power 2.
			for ( int Pow = 0 ; Pow < NbFigure ; ++Pow )
			{
				Counter.AddNbUnknown( (number2 / Power) % 10 , Pow );
				Power *= 10;
			}

			// Open Basket from
			BkBasket2.Inst.OpenForAddition( _Option );
		}

		public	void	OpenSubtraction( int number1 , int number2 , BkOption _Option )
		{
			string	InitModelName = _Option.m_ModelName;
			// First Open Basket (must be done before next part)
			BkBasket2.Inst.AskToOpen();
			// SetModel
			BkBasket2.Inst.SetCurrentModel( InitModelName );
			// Fill Card
			BkCounter	Counter = BkBasket2.Inst.GetCurrentCounter();
			Counter.SetNb( number1 );
			Counter.ClearNbUnknown();

			// Create a deal
			BkBasket2.BkDeal	DealSentence = new BkBasket2.BkDeal();
			// A subtraction is set up as a deal: the player spends number2 items of the chosen
			// model and gets zero coins back.
			DealSentence.m_Cost		= number2;
			DealSentence.m_Gain		= 0;
			DealSentence.m_ModelNameCost	= InitModelName;
			DealSentence.m_ModelNameGain	= "Coin";

			// Open Basket from
			BkBasket2.Inst.OpenForSubstraction( _Option , DealSentence);
		}
	};
}
