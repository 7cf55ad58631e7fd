/*
 * Item type whose only override reports the model name Stone.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class StItemStone : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Stone";
    }
}

}
