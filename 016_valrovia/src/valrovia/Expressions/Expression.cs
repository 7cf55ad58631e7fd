namespace valrovia.Expressions
{
    /// <summary>
    /// Defines the context use to evaluate expression trees.
    /// </summary>
    public class EvaluationContext
    {
        /// <summary>Represents the event which returns the value of a parameter by is name.</summary>
        public delegate object ParameterDelegate(string name, EvaluationContext context);

        /// <summary>Represents the event which for the result of a function given its name and arguments.</summary>
        public delegate object FunctionDelegate(string name, ExpressionNode[] arguments, EvaluationContext context);

        /// <summary>
        /// Default handlers return null, so an unresolved parameter or function evaluates to null
        /// and does not throw.
        /// </summary>
        public ParameterDelegate EvaluateParameter = (name, context) => { return null; };
        public FunctionDelegate InvokeFunction = (name, args, context) => { return null; };
    }

    /// <summary>
    /// Represents an expression evaluator.
    /// </summary>
    public class Expression
    {
        private ExpressionNode root;

        /// <summary>
        /// Initializes a new instance of the Expression class.
        /// </summary>
        /// <param name="expr">An expression to be parsed</param>
        public Expression(string expr)
        {
            Parser parser = new Parser();
            root = parser.BuildTree(expr);
        }

        internal Expression() { }

        /// <summary>Evaluates the current expression an returns its value.</summary>
        /// <param name="context">The evaluation context</param>
        /// <returns>The expression value</returns>
        public object Evaluate(EvaluationContext context = null)
        {
            // Throws if the root was never set, which is possible through the internal
            // constructor.
            return root.Evaluate(context);
        }

        /// <summary>Indicates if this node is associated with a boolean expression tree.</summary>
        public bool IsBoolean { get { return root.IsBoolean(); } }

        /// <summary>Gets the expression tree root.</summary>
        /// <returns>The root node.</returns>
        public ExpressionNode Root { get { return root; } internal set { root = value; } }

        /// <summary>Accepts a visitor</summary>
        /// <param name="visitor">The visitor which will visit this expression</param>
        public void Accept(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
