/*
 * Base view with empty virtual hooks, which subclasses override to draw a fraction and to toggle
 * the increment controls.
 */
using UnityEngine;
namespace VALROVIA.FractionTool
{

    public class FractionControllerView : MonoBehaviour, IFractionControllerView
    {
        public virtual void RefreshView(IFraction _fractionable) { }
        public virtual void EnableIncrementView(bool _value) { }
    }
}
