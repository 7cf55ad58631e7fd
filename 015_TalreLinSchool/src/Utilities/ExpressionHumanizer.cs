/*
 * Renders an Expression tree as text by walking it as a visitor and appending to one shared
 * StringBuilder. Humanize stores the display settings, clears the output and the operator stack,
 * then calls Accept, which reaches Visit(Expression) and descends from the root. Operands write
 * literal or parameter text; binary operators write optional parentheses, the left side, the
 * operator and the right side. The stack holds the chain of enclosing binary operators, so each
 * one can compare its precedence with its parent's.
 */
using Humanizer;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using valrovia.Expressions;

namespace TalreLin.School.Utilities
{
    internal class ExpressionHumanizer : IExpressionVisitor
    {
        /// <summary>
        /// Output and stack are instance state reused by every Humanize call, so one instance must
        /// not render two expressions at the same time.
        /// </summary>
        StringBuilder output;
        Stack<ExpressionNode> stack;
        DisplayTypeEnum displayType;
        CultureInfo culture;
        ExpressionDisplayTypeOptions options;

        public ExpressionHumanizer()
        {
            output = new StringBuilder();
            stack = new Stack<ExpressionNode>();
        }

        public string Humanize(Expression expression, DisplayTypeEnum displayType = DisplayTypeEnum.Numerical, CultureInfo culture = null, ExpressionDisplayTypeOptions options = ExpressionDisplayTypeOptions.None)
        {
            this.displayType = displayType;
            this.culture = culture;
            this.options = options;

            // Clearing both lets an instance be reused; a stack left non-empty would make the
            // first operator compare itself against a stale parent.
            this.stack.Clear();
            this.output.Length = 0;

            expression.Accept(this);

            return this.output.ToString();
        }

        public void Visit(Expression expression)
        {
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand)
        {
            switch (operand.Token.Type)
            {
                case TokenType.LITERAL_INTEGER:
                case TokenType.LITERAL_FLOAT:
                    // Integer and float literals both go through an int cast before the Humanize
                    // overload that formats by displayType and culture.
                    int number = (int)operand.Value;
                    this.output.Append(number.Humanize(displayType, culture));
                    break;
                case TokenType.LITERAL_PARAMETER:
                    // With ReplaceVariablesByQuestionMarks set, every parameter prints as "?", so
                    // x+3 becomes ?+3 in Numerical mode; otherwise the token text is kept.
                    if((options & ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks) == ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks)
                        this.output.Append("?");
                    else
                        this.output.Append(operand.Token.Text);
                    break;
                default:
                    this.output.Append(operand.Token.Text);
                    break;
            }
        }

        public void Visit(ExpressionBinaryOperator binary)
        {
            Token rootToken = binary.Token;
            // The peek happens before the push, so topToken is the enclosing operator; at the root
            // the stack is empty and the node compares with itself, which never adds parentheses
            // by precedence.
            Token topToken = this.stack.Count != 0 ? this.stack.Peek().Token : rootToken;
            stack.Push(binary);

            // Parentheses appear when the parent binds tighter or the token carries its own
            // Parenthesis flag: in (a+b)*c the + node sees * on top, so if * has the higher
            // Precedence() it prints (a+b). Equal precedence prints none, because the test is
            // strictly greater.
            bool needsParenthesis = (topToken.Precedence() > rootToken.Precedence() || rootToken.Parenthesis);
            if (needsParenthesis)
                this.output.Append(Token.GetTokenText(TokenType.OpenParenthesis));

            binary.Left.Accept(this);
            // Numerical display writes the operator tight against its operands (a+b); any other
            // display type pads it with spaces (a + b).
            if (displayType == DisplayTypeEnum.Numerical)
            {
                this.output.Append(binary.Token.Text);
            }
            else
            {
                this.output.Append(" ");
                this.output.Append(binary.Token.Text);
                this.output.Append(" ");
            }
            binary.Right.Accept(this);

            if (needsParenthesis)
                this.output.Append(Token.GetTokenText(TokenType.ClosedParenthesis));

            // Popping after both children restores the parent as top of the stack for its
            // remaining children.
            stack.Pop();
        }

        public void Visit(ExpressionUnaryOperator unary)
        {
            throw new System.NotImplementedException();
        }

        public void Visit(ExpressionFunction function)
        {
            throw new System.NotImplementedException();
        }
    }
}
