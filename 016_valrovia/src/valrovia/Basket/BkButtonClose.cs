/*
 * Touch button that closes the shared basket when released, and only while the basket is open.
 */
namespace VALROVIA.Basket
{
	public class BkButtonClose : Touchable
	{
		public override void OnTouchUp()
		{
			if ( BkBasket2.Inst.IsOpen() )
				BkBasket2.Inst.Close();
		}
	}
}
