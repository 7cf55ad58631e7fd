/*
 * Item type whose only override reports the model name PlaceValue.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class PlaceValueItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "PlaceValue";
    }
}
}
