/*
 * Item type whose only override reports the model name Candy.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class CandyItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Candy";
    }
}

}
