/*
 * Item type whose only override reports the model name FoodA.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class FoodAItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "FoodA";
    }


}

}
