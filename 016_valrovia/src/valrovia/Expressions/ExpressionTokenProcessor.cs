using System.Collections.Generic;

namespace valrovia.Expressions {
    /// <summary>
    /// Utility class that defines how to process expressions into a string, making sure to respect and surround expressions
    /// with parentheses.
    /// </summary>
    public class ExpressionTokenProcessor : IExpressionVisitor {
        readonly Stack<ExpressionNode> stack;
        readonly System.Action<Token> tokenConsumer;

        /// <summary>
        /// The whole tree is emitted during construction, so each processor is used once and its
        /// tokens reach the consumer in output order.
        /// </summary>
        public ExpressionTokenProcessor(Expression expression, System.Action<Token> tokenConsumer) {
            this.stack = new Stack<ExpressionNode>();
            this.tokenConsumer = tokenConsumer;
            expression.Accept(this);
        }

        public void Visit(Expression expression) {
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand) {
            tokenConsumer(operand.Token);
        }

        public void Visit(ExpressionBinaryOperator binary) {
            // pushing token onto the stack
            Token currentToken = binary.Token;
            // At the root the stack is empty, so the node is compared with itself and gets no
            // brackets unless its token asks for them.
            Token topToken = stack.Count > 0 ? stack.Peek().Token : currentToken;
            ExpressionBinaryOperator parent = stack.Count > 0 ? stack.Peek() as ExpressionBinaryOperator : null;
            bool rightChild = parent != null && ReferenceEquals(parent.Right, binary);
            // The node stays on the stack while both children are written, so each child is
            // compared with this node as its parent.
            stack.Push(binary);

            // should we surround subexpression with parentheses? Only if precedence of the parent
            // expression is higher than this, or equal when this is the parent's right operand.
            bool parens = topToken.Precedence() > currentToken.Precedence()
                || (rightChild && topToken.Precedence() == currentToken.Precedence())
                || currentToken.Parenthesis;

            if (parens)
                tokenConsumer.Invoke(new Token(TokenType.OpenParenthesis, Token.GetTokenText(TokenType.OpenParenthesis), false));

            // process left subexpression, token, right subexpression
            binary.Left.Accept(this);
            tokenConsumer.Invoke(binary.Token);
            binary.Right.Accept(this);

            if (parens)
                tokenConsumer.Invoke(new Token(TokenType.ClosedParenthesis, Token.GetTokenText(TokenType.ClosedParenthesis), false));
            stack.Pop();
        }

        public void Visit(ExpressionUnaryOperator unary) {
            tokenConsumer.Invoke(unary.Token);
            // The operand is compared with the unary operator, so a binary operand gets brackets.
            stack.Push(unary);
            unary.Operand.Accept(this);
            stack.Pop();
        }

        public void Visit(ExpressionFunction function) {
            tokenConsumer.Invoke(function.Token);
            tokenConsumer.Invoke(new Token(TokenType.OpenParenthesis, Token.GetTokenText(TokenType.OpenParenthesis), false));
            // Arguments are compared with the function (precedence 0), so they get no brackets of their own.
            stack.Push(function);
            bool first = true;
            foreach (var argument in function.Args) {
                if (!first)
                    tokenConsumer.Invoke(new Token(TokenType.SEPARATOR, Token.GetTokenText(TokenType.SEPARATOR), false));
                argument.Accept(this);
                first = false;
            }
            stack.Pop();
            tokenConsumer.Invoke(new Token(TokenType.ClosedParenthesis, Token.GetTokenText(TokenType.ClosedParenthesis), false));
        }
    }
}
