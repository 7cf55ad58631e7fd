/*
 * Item type whose only override reports the model name Coin.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class TsItemCoin : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Coin";
    }
}

}
