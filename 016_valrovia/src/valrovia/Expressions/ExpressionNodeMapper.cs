/*
 * Finds a node by Id with a pre-order depth-first search that checks each node before its
 * children, goes left before right and stops at the first match. GetNode returns null when no node
 * has the Id, and with duplicate Ids the first one met wins.
 */
namespace valrovia.Expressions {
    public class ExpressionNodeMapper : IExpressionVisitor {
        private int id;
        private ExpressionNode found;

        public ExpressionNode GetNode(Expression expression, int id) {
            return GetNode(expression.Root, id);
        }

        public ExpressionNode GetNode(ExpressionNode expressionNode, int id) {
            this.id = id;
            this.found = null;
            expressionNode.Accept(this);
            var found = this.found;
            // The found and id fields are reset after each search, so the mapper keeps no node
            // reference.
            this.found = null;
            this.id = -1;

            return found;
        }

        public void Visit(Expression expression) {
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand) {
            if(operand.Id == id) {
                found = operand;
            }
        }

        public void Visit(ExpressionBinaryOperator binary) {
            if(binary.Id == id) {
                found = binary;
                return;
            }
            binary.Left.Accept(this);
            if(found == null) {
                binary.Right.Accept(this);
            }
        }

        public void Visit(ExpressionUnaryOperator unary) {
            if(unary.Id == id) {
                found = unary;
                return;
            }

            // A unary node has one child, so no early-exit check is needed after visiting it.
            unary.Operand.Accept(this);
        }

        public void Visit(ExpressionFunction function) {
            if(function.Id == id) {
                found = function;
                return;
            }
            foreach(var arg in function.Args) {
                arg.Accept(this);
                if(found != null) {
                    return;
                }
            }
        }
    }
}
