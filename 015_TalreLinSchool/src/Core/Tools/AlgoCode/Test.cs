/*
 * Runs two demonstrations of algorithm node trees when the component starts. Start first awaits a
 * two-second UniTask delay that logs a message. It then builds a tree from a text expression,
 * using a library of node builders and an evaluation context that answers the "Even" function, and
 * executes it. Finally it executes a tree assembled directly with collection initializers. Each
 * await completes before the next step begins, so the runs never overlap.
 */
using Cysharp.Threading.Tasks;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;
using System;
using System.Threading.Tasks;
using UnityEngine;
using valrovia.Expressions;

namespace TalreLin.School.Core.Tools.AlgoCode
{
    public class Test : MonoBehaviour
    {
        async void Start()
        {
            await GetInt(8);
            await TestAsync();
        }

        private static async Task TestAsync()
        {
            var context = new EvaluationContext();
            // The handler evaluates the first argument, converts it to a long and returns true
            // when it is divisible by two, so Even(2) gives 2 % 2 == 0, which is true. Any other
            // function name gives false.
            context.InvokeFunction += (s, arguments, evaluationContext) => s switch
            {
                "Even" => Convert.ToInt64(arguments[0].Evaluate(evaluationContext)) % 2 == 0,
                _ => false
            };


            var library = new AlgoNodeBuilderLibrary
            {
                new IfNodeBuilder(),
                new RepeatNodeBuilder(),
                new SequenceNodeBuilder(),
                new DebugLogNodeBuilder(),
                new DelayNodeBuilder()
            };

            await new AlgoBuilder(new ("Sequence(DebugLog('1'), Delay(1), DebugLog('2'), If(Even(2), Repeat(3, DebugLog('3'), DebugLog('4'), Delay(1))))"), library, context).Build().Execute();

            await new SequenceNode
            {
                new DebugLogNode("First instruction"),
                new DelayNode(TimeSpan.FromSeconds(2)),
                new DebugLogNode("Second instruction"),
                new RepeatNode(4) // parent
                {
                    new DebugLogNode("repeat"),
                    new DebugLogNode("repeat2"),
                    new IfNode(new RandomConditionNode(0.5f)) // parent
                    {
                        new DebugLogNode("repeat3"),
                        new DebugLogNode("repeat4")
                    }
                }
            }.Execute();
        }

        private async UniTask<int> GetInt(int i)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(2));
            Debug.Log("Two seconds later");
            return i;
        }
    }

}
