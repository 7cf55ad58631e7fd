/*
 * Item type whose only override reports the model name Gold.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class GoldItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Gold";
    }
}

}
