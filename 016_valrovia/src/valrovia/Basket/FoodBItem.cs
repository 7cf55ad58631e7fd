/*
 * Item type whose only override reports the model name FoodB.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class FoodBItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "FoodB";
    }
}

}
