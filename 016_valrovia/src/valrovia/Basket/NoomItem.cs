/*
 * Item type whose only override reports the model name Noom.
 */
using UnityEngine;
namespace VALROVIA.Basket
{
public class NoomItem : BkItemBase
{
    public override string GetModelNameStr()
    {
        return "Noom";
    }
}

}
