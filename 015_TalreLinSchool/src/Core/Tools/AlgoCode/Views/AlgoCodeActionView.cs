/*
 * An action node view that shows its token in a text label and places every child, whatever the
 * index, in a single parameters container. ChildrenCount counts only node views found directly
 * under that container.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeActionView : AlgoCodeNodeView, IAlgoCodeParameterContainer, IAlgoCodeTokenDisplayer
    {
        [SerializeField]
        Text action;

        [SerializeField]
        RectTransform parametersContainer;

        public string TokenText { get => action.text; set => action.text = value; }

        public virtual int ChildrenCount => GetChildren<AlgoCodeNodeView>(parametersContainer).Count();

        public virtual RectTransform GetContainer(int index)
        {
            return parametersContainer;
        }

        public RectTransform ParameterContainer => parametersContainer;
    }

}
