/*
 * Root view of a code display: it holds the top-level action container and rebuilds its contents
 * from an expression. The string form of SetCode stores the raw text, strips line breaks and tabs,
 * and parses it. The parsed expression goes to a new view builder along with the injected
 * instantiator and the view definition library. OnRefreshed fires after each build. When
 * codeBuildOnStart is set, the serialized code is built in Start.
 */
using TalreLin.School.Core.Tools.AlgoCode.Views.Definition;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeView : AlgoCodeNodeView, IAlgoCodeNodeActionContainer
    {
        public delegate void AlgoCodeViewEventHandler(AlgoCodeView view);

        public event AlgoCodeViewEventHandler OnRefreshed;

        [Inject]
        private IInstantiator instantiator;

        [Header("Code")]
        [TextArea(1, 30)]
        [SerializeField]
        string codeExpression;

        [SerializeField]
        bool codeBuildOnStart;

        [SerializeField]
        AlgoCodeViewDefinitionLibrary viewLibrary;


        [SerializeField]
        RectTransform container;

        public virtual RectTransform Container => container;
        public RectTransform ActionContainer => Container;

        public int ChildrenCount => ActionContainer.childCount;

        /// <summary>
        /// Every child goes to the action container, whatever the index.
        /// </summary>
        public RectTransform GetContainer(int index)
        {
            return ActionContainer;
        }

        public override void Start()
        {
            base.Start();
            if (codeBuildOnStart)
                SetCode(codeExpression);
        }

        public void SetCode(string expressionCode, AlgoCodeViewBuilder.AlgoCodeViewBuilderCallback onCreateNode = null)
        {
            // The raw text, not the escaped one, is what stays in codeExpression.
            codeExpression = expressionCode;
            SetCode(new valrovia.Expressions.Expression(AlgoCodeUtility.Escape(expressionCode)), onCreateNode);
        }

        public void SetCode(valrovia.Expressions.Expression expression, AlgoCodeViewBuilder.AlgoCodeViewBuilderCallback onCreateNode = null)
        {
            new AlgoCodeViewBuilder(this, viewLibrary, expression, instantiator, onCreateNode).Build();
            OnRefreshed?.Invoke(this);
        }
    }
}
