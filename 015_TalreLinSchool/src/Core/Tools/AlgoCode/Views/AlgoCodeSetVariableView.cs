/*
 * Action view with a separate slot for a variable. While the view has no children, the next child
 * goes to the variable container. Once any child exists, later children go to the parameter
 * container.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeSetVariableView : AlgoCodeActionView, IAlgoCodeNodeContainer
    {
        [SerializeField]
        RectTransform variableContainer;


        public override int ChildrenCount => base.ChildrenCount + GetChildren<AlgoCodeNodeView>(variableContainer).Count();
        public new RectTransform GetContainer(int index)
        {
            if (ChildrenCount == 0)
                return variableContainer;
            
            return ParameterContainer;
        }
    }
}
