/*
 * Item type whose only override reports the model name FoodC.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class FoodCItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "FoodC";
    }
}

}
