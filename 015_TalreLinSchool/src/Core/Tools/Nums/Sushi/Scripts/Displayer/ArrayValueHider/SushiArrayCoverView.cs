/*
 * Cover view contract and its text implementation: the abstract base adds SetExpression to the
 * shared view type, and the concrete view writes the expression into a TextMeshPro label.
 */
using UnityEngine;
using TMPro;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public abstract class SushiArrayCoverViewBase
        : valrovia.ViewSystem.View, ISushiArrayCoverView
    {

        public abstract void SetExpression(string expression);
    }

    public class SushiArrayCoverView : SushiArrayCoverViewBase
    {
        [SerializeField]
        private TextMeshPro text;

        public override void SetExpression(string expression)
        {
            text.text = expression;
        }
    }
}
