/*
 * Builds a structural copy of an expression tree by rebuilding each node with the same Id and
 * Token. Each Visit pushes its new node, lets the children push their copies, then pops those
 * copies back into its own slots. So when any node finishes, exactly its clone sits on top of the
 * stack for the parent to take.
 */
using System.Collections.Generic;
using System.Linq;

namespace valrovia.Expressions {
    
    public class ExpressionCloner : IExpressionVisitor {
        private Expression clone;
        private Stack<ExpressionNode> stack;

        public ExpressionCloner() {
            this.stack = new Stack<ExpressionNode>();
        }

        public Expression Clone(Expression expression) {
            stack.Clear();
            expression.Accept(this);
            stack.Clear();
            return clone;
        }

        public void Visit(Expression expression) {
            clone = new Expression();
            expression.Root.Accept(this);
            clone.Root = stack.Pop();
        }

        public void Visit(ExpressionOperand operand) {
            stack.Push(new ExpressionOperand(operand.Id, operand.Token));
        }

        public void Visit(ExpressionBinaryOperator binary) {
            var clone = new ExpressionBinaryOperator(binary.Id, binary.Token);
            stack.Push(clone);

            binary.Left.Accept(this);
            binary.Right.Accept(this);

            // Children were pushed left then right, so the right clone comes off first.
            clone.Right = stack.Pop();
            clone.Left = stack.Pop();
        }

        public void Visit(ExpressionUnaryOperator unary) {
            var clone = new ExpressionUnaryOperator(unary.Id, unary.Token);
            stack.Push(clone);

            unary.Operand.Accept(this);

            clone.Operand = stack.Pop();
        }

        public void Visit(ExpressionFunction function) {
            var clone = new ExpressionFunction(function.Id, function.Token);
            stack.Push(clone);

            foreach (var arg in function.Args) {
                arg.Accept(this);
            }

            var args = new ExpressionNode[function.Args.Count()];
            // Arguments come off the stack in reverse order, so the array is filled from the end
            // to keep the original order.
            for (var i = args.Length - 1; i >= 0; i--) {
                args[i] = stack.Pop();
            }
            clone.Args = args;
        }
    }
}
