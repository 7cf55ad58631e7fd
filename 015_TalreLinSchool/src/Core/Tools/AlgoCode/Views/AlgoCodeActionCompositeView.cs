/*
 * An action view that holds nested actions in a grid as well as its parameters, and sizes that
 * grid from the number of actions nested inside it. New children go to the parameter container
 * until it holds parameterCount node views, then to the action container. During layout, the
 * vertical passes set the grid element height and the grid rows from the recursive action count.
 * The horizontal passes do nothing, and the layout element properties return defaults.
 */
using TalreLin.School.Activities.AlgoBot_Sandbox;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeActionCompositeView : AlgoCodeActionView, IAlgoCodeNodeActionContainer, ILayoutController, ILayoutSelfController, ILayoutElement
    {
        [SerializeField]
        DynamicGridLayout actionContainer;

        [SerializeField]
        GridElement gridElement;

        [SerializeField]
        int parameterCount = 1;
        public RectTransform ActionContainer => actionContainer.transform as RectTransform;

        public int ActionCount => ActionContainer.transform.childCount;

        public override int ChildrenCount => base.ChildrenCount + GetChildren<AlgoCodeNodeView>(actionContainer.transform as RectTransform).Count();

        public override RectTransform GetContainer(int index)
        {
            // The index argument is ignored. With parameterCount 1, the first child fills the
            // parameter slot and every later child goes to the action container.
            if (GetChildren<IAlgoCodeNodeView>(ParameterContainer).Count() < parameterCount)
                return ParameterContainer;

            return ActionContainer;
        }

        #region Layout

        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
            // One row per nested action plus one for this view. For example, two plain actions and
            // a composite holding one action give 1 + 1 + 2 = 4, so the height is 5.
            gridElement.Size = new Vector2Int(1, this.GetRecursiveActionCount() + 1);
        }

        public float minWidth { get; }

        public float preferredWidth { get; }

        public float flexibleWidth { get; }

        public float minHeight { get; }

        public float preferredHeight { get; }

        public float flexibleHeight { get; }

        public int layoutPriority { get; }

        public void SetLayoutHorizontal()
        {
        }

        public void SetLayoutVertical()
        {
            actionContainer.Rows = this.GetRecursiveActionCount();
        }
        #endregion
    }

}
