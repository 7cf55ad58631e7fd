using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace valrovia.Expressions
{
    /// <summary>
    /// Represents an expression tree node.
    /// </summary>
    public abstract class ExpressionNode
    {
        protected int id;
        protected Token token;
        protected int type;

        public abstract object Evaluate(EvaluationContext context);
        public abstract bool IsBoolean();
        public abstract void Accept(IExpressionVisitor visitor);

        /// <summary>
        /// Initializes a new instance of the ExpressionNode class. 
        /// </summary>
        /// <param name="id">The Id associated to this tokenized element</param>
        /// <param name="token">The token associated to this node</param>
        public ExpressionNode(int id, Token token)
        {
            this.id = id;
            this.token = token;
            // Type starts as the token's type but may be changed later through the internal
            // setter, or set to EMPTY when construction fails.
            type = token.Type;
        }

        /// <summary>Gets the Id of this node.</summary>
        /// <returns>The Id of this node.</returns>
        /// <remarks>This id is not serialized when the node is.</remarks>
        public int Id { get { return id; } }

        /// <summary>Gets the token associated with this node.</summary>
        /// <returns>The token associated with this node.</returns>
        public Token Token { get { return token; } }

        /// <summary>Gets the token type of this node.</summary>
        /// <returns>The token type.</returns>
        public int Type { get { return type; } internal set { type = value; } }
    }

    /// <summary>
    /// Represents an expression tree operand node.
    /// </summary>
    public class ExpressionOperand : ExpressionNode
    {
        /// <summary>
        /// Local token type for an operand with no value; RefreshValue leaves the value as it is,
        /// and IsBoolean treats it as possibly boolean.
        /// </summary>
        private const int LITERAL_UNVALUED = 16;

        private object value;

        /// <summary>Gets the underlying value of this operand node.</summary>
        /// <returns>The operand value.</returns>
        public object Value { get { return value; } set { this.value = value; } }


        public ExpressionOperand(int id, Token token) : base(id, token)
        {
            RefreshValue();
        }

        /// <summary>
        /// Parses the token text again by type. Numbers use the invariant culture, so "1.5" parses
        /// the same in any locale. Unknown types set the type to EMPTY and then throw.
        /// </summary>
        internal void RefreshValue()
        {
            switch (type)
            {
                case TokenType.LITERAL_BOOLEAN:
                    value = bool.Parse(token.Text);
                    break;
                case TokenType.LITERAL_INTEGER:
                    value = Int32.Parse(token.Text, CultureInfo.InvariantCulture);
                    break;
                case TokenType.LITERAL_FLOAT:
                    value = Double.Parse(token.Text, CultureInfo.InvariantCulture);
                    break;
                case TokenType.LITERAL_STRING:
                    value = token.Text;
                    break;
                case TokenType.LITERAL_PARAMETER:
                    value = token.Text;
                    break;
                case LITERAL_UNVALUED:
                    break;
                default:
                    type = TokenType.EMPTY;
                    throw new FormatException("Bad token type");
            }
        }

        /// <summary>Evaluates the operand value.</summary>
        /// <param name="context">The context to evaluate the operand</param>
        /// <returns>The operand value or the evaluation of the operand</returns>
        /// <remarks>When the operand node token is a <b>literal parameter</b>, the EvaluateParameter event will be raised.</remarks>
        public override object Evaluate(EvaluationContext context)
        {
            if (type == TokenType.LITERAL_PARAMETER)
            {
                // A parameter cannot be resolved without a context, so the result is null.
                if (context == null) return null;
                return context.EvaluateParameter(value as string, context);
            }
            return value;
        }

        /// <summary>Returns true if operand node token is a boolean literal or an expression</summary>
        public override bool IsBoolean()
        {
            // Parameters count as boolean because their value is only known when they are
            // evaluated.
            return type == LITERAL_UNVALUED || type == TokenType.LITERAL_BOOLEAN || type == TokenType.LITERAL_PARAMETER;
        }

        public override void Accept(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents an expression tree operator node.
    /// </summary>
    public abstract class ExpressionOperator : ExpressionNode
    {
        public int Precedence { get { return token.Precedence(); } }

        /// <summary>
        /// Initializes a new instance of the ExpressionOperator class.
        /// </summary>
        /// <param name="id">The Id associated to this tokenized element</param>
        /// <param name="token">The token associated to this node</param>
        public ExpressionOperator(int id, Token token) : base(id, token) { }
    }

    /// <summary>
    /// Represents an expression tree unary operator node.
    /// </summary>
    public class ExpressionUnaryOperator : ExpressionOperator
    {
        private ExpressionNode operand;

        /// <summary>Gets the operand associated with this operator node.</summary>
        /// <returns>The operator.</returns>
        public ExpressionNode Operand { get { return operand; } internal set { operand = value; } }

        public ExpressionUnaryOperator(int id, Token token, ExpressionNode operand) : base(id, token)
        {
            if (!token.IsUnaryOperator())
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
            this.operand = operand;
        }

        internal ExpressionUnaryOperator(int id, Token token) : base(id, token)
        {
            if (!token.IsUnaryOperator())
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
        }

        /// <summary>Evaluates the unary operation.</summary>
        /// <param name="context">The context to evaluate the operation</param>
        /// <returns>The result of the evaluation</returns>
        public override object Evaluate(EvaluationContext context)
        {
            switch (type)
            {
                case ExpressionUnaryOperationType.NOT:
                    return !Convert.ToBoolean(operand.Evaluate(context));
                case ExpressionUnaryOperationType.NEGATE:
                    return NumericOperations.Negate(operand.Evaluate(context));
                default:
                    // Any other unary type is evaluated as logical negation.
                    return !Convert.ToBoolean(operand.Evaluate(context));
            }
        }

        /// <summary>Returns true if this operator node denotes a boolean value</summary>
        /// <returns>True when the operator is a logical negation.</returns>
        public override bool IsBoolean()
        {
            return type == ExpressionUnaryOperationType.NOT;
        }

        public override void Accept(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents an expression tree binary operator node.
    /// </summary>
    public class ExpressionBinaryOperator : ExpressionOperator
    {
        private ExpressionNode left;
        private ExpressionNode right;

        /// <summary>Gets the left child node.</summary>
        /// <returns>The left child.</returns>
        public ExpressionNode Left { get { return left; } internal set { left = value; } }

        /// <summary>Gets the right child node.</summary>
        /// <returns>The right child.</returns>
        public ExpressionNode Right { get { return right; } internal set { right = value; } }

        public ExpressionBinaryOperator(int id, Token token, ExpressionNode left, ExpressionNode right) : base(id, token)
        {
            if (!token.IsBinaryOperator())
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
            this.left = left;
            this.right = right;
        }

        internal ExpressionBinaryOperator(int id, Token token) : base(id, token)
        {
            if (!token.IsBinaryOperator())
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
        }

        /// <summary>Evaluates the binary operation.</summary>
        /// <param name="context">The context to evaluate the operation</param>
        /// <returns>The result of the evaluation</returns>
        public override object Evaluate(EvaluationContext context)
        {
            switch (type)
            {
                case ExpressionBinaryOperationType.EQ:
                    // All comparison operators pass through NumericOperations.Compare and test its
                    // sign against zero.
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) == 0;
                case ExpressionBinaryOperationType.NEQ:
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) != 0;
                case ExpressionBinaryOperationType.LT:
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) < 0;
                case ExpressionBinaryOperationType.LTE:
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) <= 0;
                case ExpressionBinaryOperationType.GT:
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) > 0;
                case ExpressionBinaryOperationType.GTE:
                    return NumericOperations.Compare(left.Evaluate(context), right.Evaluate(context)) >= 0;
                case ExpressionBinaryOperationType.SUB:
                    return NumericOperations.Substract(left.Evaluate(context), right.Evaluate(context));
                case ExpressionBinaryOperationType.MUL:
                    return NumericOperations.Multiply(left.Evaluate(context), right.Evaluate(context));
                case ExpressionBinaryOperationType.DIV:
                    // The left operand is converted to double before dividing.
                    return NumericOperations.Divide(Convert.ToDouble(left.Evaluate(context)), right.Evaluate(context));
                case ExpressionBinaryOperationType.MOD:
                    return NumericOperations.Modulo(left.Evaluate(context), right.Evaluate(context));
                case ExpressionBinaryOperationType.POW:
                    return NumericOperations.Power(left.Evaluate(context), right.Evaluate(context));
                case ExpressionBinaryOperationType.OR:
                    return Convert.ToBoolean(left.Evaluate(context)) || Convert.ToBoolean(right.Evaluate(context));
                case ExpressionBinaryOperationType.AND:
                    return Convert.ToBoolean(left.Evaluate(context)) && Convert.ToBoolean(right.Evaluate(context));
                case ExpressionBinaryOperationType.ADD:
                    object lvalue = left.Evaluate(context);
                    object rvalue = right.Evaluate(context);
                    // Concatenates only when the left value is a string; a string on the right
                    // alone still goes to numeric addition.
                    if (lvalue is string)
                    {
                        return string.Concat(lvalue, rvalue);
                    }
                    else
                    {
                        return NumericOperations.Add(lvalue, rvalue);
                    }
                default:
                    // Unknown binary types evaluate to null and do not throw.
                    return null;
            }
        }

        /// <summary>Returns true if this operator node denotes a boolean value</summary>
        /// <returns>The operation can return or not a boolean value.</returns>
        public override bool IsBoolean()
        {
            return Token.IsBooleanOperator(type);
        }

        public override void Accept(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents an expression tree fuction operator node.
    /// </summary>
    public class ExpressionFunction : ExpressionOperator
    {
        private string name;
        private ExpressionNode[] args;

        /// <summary>Gets the function arguments</summary>
        /// <returns>The functions arguments</returns>
        public IEnumerable<ExpressionNode> Args { get { return args.AsEnumerable(); } internal set { args = value.ToArray(); } }

        public ExpressionFunction(int id, Token token, ExpressionNode[] arguments) : base(id, token)
        {
            if (token.Type != TokenType.FUNCTION)
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
            name = token.Text;
            args = arguments;
        }

        /// <summary>
        /// Leaves name and args unset; Evaluate would then pass a null name and null arguments.
        /// </summary>
        internal ExpressionFunction(int id, Token token) : base(id, token)
        {
            if (token.Type != TokenType.FUNCTION)
            {
                type = TokenType.EMPTY;
                throw new FormatException("Bad token type");
            }
        }

        /// <summary>Invokes the function associated with this function operator node.</summary>
        /// <param name="context">The context to evaluate the function</param>
        /// <returns>The result of the function execution
        /// <para>The function argument list is evaluated by user definition.</para>
        /// </returns>
        /// <remarks>The InvokeFunction event will be raised.</remarks>
        public override object Evaluate(EvaluationContext context)
        {
            // Functions are resolved only through the context, so with no context the result is
            // null.
            if (context == null) return null;
            return context.InvokeFunction(name, args, context);
        }

        /// <summary>Returns true if function return a boolean value</summary>
        /// <returns>The function can return or not a boolean value.</returns>
        public override bool IsBoolean()
        {
            return false;
        }

        public override void Accept(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

    }
}
