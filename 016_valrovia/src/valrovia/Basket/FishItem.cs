/*
 * Item type whose only override reports the model name Fish.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class FishItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Fish";
    }
}

}
