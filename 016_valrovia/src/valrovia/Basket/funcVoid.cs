/*
 * Declares a callback that takes one BkItemBase and returns nothing.
 */
namespace VALROVIA.Basket
{
	public delegate void funcVoid(BkItemBase it);
}
