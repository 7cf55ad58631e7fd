/*
 * Compiles an expression into a tree of draw nodes using the draw node library and the injected
 * container, then runs it. SetCode must run before Execute, since only SetCode sets codeNode.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;
using UnityEngine;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Core.Tools.DrawBoard.Nodes
{
    public class AlgoDrawCodeController : MonoBehaviour
    {
        [Inject] private DiContainer container;
        private Expression codeExpression;
        private AlgoNode codeNode;
        public bool debug;

        private readonly IAlgoNodeLibrary library = new AlgoDrawNodeLibrary();

        public void SetCode(Expression code)
        {
            var evaluationContext = new EvaluationContext
            {
                EvaluateParameter = (s, context) =>
                {
                    // A parameter that names a Direction, compared case-insensitively, evaluates
                    // to its own string; any other name evaluates to null.
                    if (Enum.TryParse<DrawNode.Direction>(s, true, out var v))
                    {
                        return s;
                    }

                    return null;
                }
            };

            codeExpression = code;
            codeNode = new AlgoInjectorBuilder(container, codeExpression, library, evaluationContext).Build();
        }

        public async UniTask Execute()
        {
            await codeNode.Execute();
        }


        #region Monobehaviour

        private void OnValidate()
        {
            // Ticking debug in the inspector runs the code once and resets the flag.
            if (debug)
            {
                debug = false;
                Execute();
            }
        }

        #endregion
    }
}
