/*
 * Turns a Draw token with exactly one argument into a DrawNode; the argument must be a string, or
 * the cast throws.
 */
using System;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;

namespace TalreLin.School.Core.Tools.DrawBoard.Nodes
{
    public class DrawNodeBuilder : AlgoNodeBuilder
    {
        public override string Token
        {
            get => "Draw";
        }

        public override AlgoNode Build(object[] arguments)
        {
            if (arguments.Length != 1)
            {
                throw new ArgumentException($"Invalid number of arguments: is {arguments.Length} and must be 1");
            }

            return new DrawNode((string) arguments[0]);
        }
    }
}
