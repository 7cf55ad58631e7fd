/*
 * Builds the node library for draw programs by registering six builders, including
 * DrawNodeBuilder, so the Draw token can be compiled.
 */
using TalreLin.School.Core.Tools.AlgoCode.Nodes;

namespace TalreLin.School.Core.Tools.DrawBoard.Nodes
{
    public class AlgoDrawNodeLibrary : AlgoNodeBuilderLibrary
    {
        public AlgoDrawNodeLibrary()
        {
            Add(new DrawNodeBuilder());
            Add(new IfNodeBuilder());
            Add(new RepeatNodeBuilder());
            Add(new DelayNodeBuilder());
            Add(new SequenceNodeBuilder());
            Add(new DebugLogNodeBuilder());
        }
    }
}
