/*
 * Turns a parsed expression into a tree of executable AlgoNode objects, and defines the node types
 * that make up that tree. AlgoBuilder walks the expression as a visitor. Each function the library
 * defines opens an argument list on a stack, and its arguments fill that list. The library then
 * builds the node and appends it to the enclosing list. Operands become plain values, and
 * functions the library does not define become deferred nodes that are evaluated only when their
 * result is asked for. Nodes run through Execute, and AlgoNode<T> nodes also produce a value
 * through Return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.School.Core.Tools.AlgoCode.Views;
using TalreLin.School.Core.Tools.AlgoCode.Views.Definition;
using UnityEngine;
using VALROVIA;
using valrovia.Expressions;
using VALROVIA.Diagnostics;
using Zenject;
using Object = System.Object;

namespace TalreLin.School.Core.Tools.AlgoCode.Nodes
{
	public class AlgoBuilder : IExpressionVisitor
	{
		public delegate void AlgoNodeBuilderEventHandler(AlgoNode node);
		private readonly Expression expression;
		private readonly EvaluationContext evaluationContext;
		private readonly IAlgoNodeLibrary library;
		
		/// <summary>
		/// Holds one list for each library function still being built; the top list collects the
		/// arguments of the innermost one.
		/// </summary>
		private readonly Stack<List<object>> argumentStack;
		private readonly Stack<ExpressionNode> expressionNodeStack;
		/// <summary>
		/// Set each time a library node finishes; an outer function finishes after all its
		/// arguments, so this ends up holding the outermost node.
		/// </summary>
		private AlgoNode root;

		public AlgoBuilder(Expression expression, IAlgoNodeLibrary library, EvaluationContext evaluationContext = null,
			AlgoNodeBuilderEventHandler onCreate = null)
		{
			this.library = library;
			this.expression = expression;
			this.evaluationContext = evaluationContext;

			argumentStack = new Stack<List<object>>();
			expressionNodeStack = new Stack<ExpressionNode>();

			if (onCreate != null)
			{
				AddCreationHandler(onCreate);
			}
			
		}

		public AlgoBuilder AddCreationHandler(AlgoNodeBuilderEventHandler onCreate)
		{
			this.onCreate += onCreate;
			return this;
		}
		
		public void Visit(Expression expression)
		{
			expression.Root.Accept(this);
		}

		/// <summary>
		/// Operands are evaluated at once with the evaluation context and recorded only when the
		/// top node's token is a function. This needs an enclosing function on the stack, because
		/// Peek on an empty stack throws InvalidOperationException.
		/// </summary>
		public void Visit(ExpressionOperand o)
		{
			var token = o.Token;

			var top = expressionNodeStack.Peek();
			if (top.Token.Type == TokenType.FUNCTION) // deal with primitive values
			{
				argumentStack.Peek().Add(o.Evaluate(evaluationContext));
			}
		}

		public void Visit(ExpressionBinaryOperator binary)
		{
			throw new NotImplementedException();
		}

		public void Visit(ExpressionUnaryOperator unary)
		{
			throw new NotImplementedException();
		}
		
		public event AlgoNodeBuilderEventHandler onCreate;

		/// <summary>
		/// Trace for Repeat(2, DebugLog("hi")): Repeat pushes a list, and the operand adds 2 to it.
		/// DebugLog pushes its own list and gets "hi", then pops that list, becomes a node and is
		/// added to Repeat's list. Repeat is then built from [2, DebugLog node] and is the last
		/// value stored in root.
		/// </summary>
		public void Visit(ExpressionFunction function)
		{
			if (library.Defines(function.Token.Text))
			{
				// building an Algo Node, pushing context to stack, building nested contexts (also algo nodes or primitive values), 
				// wait for them to finish, flush them into this context, instantiate, and pop to higher context (other algo node being built or null)
				argumentStack.Push(new List<System.Object>());
				expressionNodeStack.Push(function);


				foreach (var arg in function.Args)
				{
					arg.Accept(this); // visit all arguments
				}

				var arguments = argumentStack.Pop();
				var algoNode = library.Instantiate(function.Token.Text, arguments.ToArray());
				// Handlers see each node as soon as it is built, so inner nodes reach them before
				// the nodes that contain them.
				onCreate?.Invoke(algoNode);
				
				// With no enclosing list left, this node is the outermost one and is kept only in
				// root.
				if (argumentStack.Count > 0)
				{
					argumentStack.Peek().Add(algoNode); // propagate to root
				}

				root = algoNode; // root is the last function executed
			}
			else if(argumentStack.Count > 0) // evaluate the function later, means we should wait for request ... can't do anything now
			{
				// The closure keeps the function and the context and evaluates on every Return; at
				// top level, with no list open, nothing is recorded.
				argumentStack.Peek().Add(new DeferNode<System.Object>(() => function.Evaluate(evaluationContext)));
			}
		}
		
		/// <summary>
		/// Visiting starts from the whole expression, and the node left in root is returned. The
		/// try/finally also ends the profiler session when a builder throws on bad arguments.
		/// </summary>
		public AlgoNode Build()
		{
			Profiler.BeginSession();
			try
			{
				using (Profiler.BeginSample("build"))
				{
					expression.Accept(this);
				}
			}
			finally
			{
				// Ending the session (not only disposing it) lets the next Build begin one.
				Profiler.EndSession();
			}
			return root;
		}
	}
	
	public class AlgoInjectorBuilder : AlgoBuilder
	{
		private readonly DiContainer container;
		
		/// <summary>
		/// This field hides the base event; it holds the handler passed to the constructor, which
		/// InjectNode runs after injection.
		/// </summary>
		private AlgoNodeBuilderEventHandler onCreate;


		private void InjectNode(AlgoNode node)
		{
			container.Inject(node);
			onCreate?.Invoke(node);
		}

		/// <summary>
		/// Passing null to the base keeps the handler off the base event, where it would run a
		/// second time, and before injection.
		/// </summary>
		public AlgoInjectorBuilder(DiContainer container, Expression expression, IAlgoNodeLibrary library,
			EvaluationContext evaluationContext = null,
			AlgoNodeBuilderEventHandler onCreate = null) : base(expression, library, evaluationContext, null)
		{
			this.container = container;
			this.onCreate = onCreate;
			// Handlers passed to the constructor are run by InjectNode, so injection runs before
			// them.
			base.onCreate += InjectNode; // Inject the node every time a node is created
		}
	}

	/// <summary>
	/// Execute performs a node's effect; nodes that also produce a value derive from
	/// AlgoNode&lt;T&gt;.
	/// </summary>
	public abstract class AlgoNode
	{
		public abstract UniTask Execute();
	}

	public abstract class AlgoNode<T> : AlgoNode
	{
		public abstract UniTask<T> Return();
	}

	public class SequenceNode : AlgoNode, IEnumerable<AlgoNode>
	{
		private readonly List<AlgoNode> statements = new List<AlgoNode>();

		/// <summary>
		/// Creates a fresh instance on each access, so nodes that start from it and later Add
		/// statements never share one list.
		/// </summary>
		public static SequenceNode Empty => new SequenceNode();
		
		public SequenceNode() {}
		
		public SequenceNode(IEnumerable<AlgoNode> statements)
		{
			this.statements.AddRange(statements);
		}

		/// <summary>
		/// Statements run one after another, and each is awaited before the next one starts.
		/// </summary>
		public override async UniTask Execute()
		{
			foreach (var statement in statements)
			{
				await statement.Execute();
			}
		}

		public void Add(AlgoNode node)
		{
			statements.Add(node);
		}

		public IEnumerator<AlgoNode> GetEnumerator()
		{
			return statements.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return statements.GetEnumerator();
		}
	}

	public class ValueNode : ValueNode<object>
	{
		public ValueNode(object value) : base(value)
		{
		}
	}

	public class ValueNode<T> : AlgoNode<T>
	{
		private readonly T value;

		public ValueNode(T value)
		{
			this.value = value;
		}

		public override UniTask<T> Return() => UniTask.FromResult(value);

		public override UniTask Execute() => throw new NotImplementedException();
	}

	public class DelayNode : AlgoNode
	{
		private TimeSpan delay;

		public DelayNode(float seconds) : this(TimeSpan.FromSeconds(seconds))
		{
		}

		public DelayNode(TimeSpan delay)
		{
			this.delay = delay;
		}

		public override async UniTask Execute()
		{
			// Passing false for ignoreTimeScale makes the wait follow Time.timeScale, so
			// DelayNode(1.5f) waits 1.5 scaled seconds.
			await UniTask.Delay(delay, false);
		}
	}

	public class DeferNode : AlgoNode
	{
		private System.Action action;

		public DeferNode(System.Action action)
		{
			this.action = action;
		}

		public override UniTask Execute() => UniTask.CompletedTask;
	}


	/// <summary>
	/// Produces its value lazily, either from a function called on each Return or from another
	/// node's value cast to T.
	/// </summary>
	public class DeferNode<T> : AlgoNode<T>
	{
		private Func<T> action;
		private AlgoNode<Object> awaitAction;

		public DeferNode(Func<T> action)
		{
			this.action = action;
		}

		// consider it awaited
		public DeferNode(DeferNode<Object> actionAbstract) : this(() => (T)actionAbstract.action())
		{
		}

		// wait it meaning to defer the value
		public DeferNode(AlgoNode<Object> awaitAction)
		{
			this.awaitAction = awaitAction;
		}

		public override UniTask Execute() => throw new NotImplementedException();

		public override async UniTask<T> Return()
		{
			if (action != null)
			{
				// The function runs at Return time, not at construction, so it sees the evaluation
				// context as it is at that moment.
				return await UniTask.FromResult(action());
			}

			// A boxed value of another type makes this cast throw InvalidCastException;
			// IfNodeBuilder uses this path to turn an object-valued node into a bool condition.
			return (T)await awaitAction.Return();
		}
	}


	public class DebugLogNode : AlgoNode
	{
		private string message;
		private LogType type;


		public DebugLogNode(string message, LogType type = LogType.Log)
		{
			this.message = message;
			this.type = type;
		}

		/// <summary>
		/// Picks the Debug method that matches the log type. Plain logs get a Time.time prefix, for
		/// example "12.5s -&gt; hi", and a type outside the enum throws.
		/// </summary>
		public override UniTask Execute()
		{
			switch (type)
			{
				case LogType.Error:
					Debug.LogError(message);
					break;
				case LogType.Assert:
					break;
				case LogType.Warning:
					Debug.LogWarning(message);
					break;
				case LogType.Log:
					Debug.Log($"{Time.time}s -> {message}");
					break;
				case LogType.Exception:
					Debug.LogException(new Exception(message));
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return UniTask.CompletedTask;
		}
	}

	/// <summary>
	/// Runs its statements once when the condition yields true; every constructor funnels into the
	/// last one.
	/// </summary>
	public class IfNode : CompositeSequenceNode
	{
		private readonly AlgoNode<bool> condition;

		public IfNode(bool condition) : this(condition, SequenceNode.Empty)
		{
		}

		public IfNode(AlgoNode<bool> condition) : this(condition, SequenceNode.Empty)
		{
		}

		/// <summary>
		/// A constant bool is wrapped in a ValueNode&lt;bool&gt; so that Execute can await it like
		/// any other condition.
		/// </summary>
		public IfNode(bool condition, IEnumerable<AlgoNode> statements) : this(new ValueNode<bool>(condition),
			statements)
		{
		}

		public IfNode(AlgoNode<bool> condition, IEnumerable<AlgoNode> statements) : this(condition,
			new SequenceNode(statements))
		{
		}

		public IfNode(AlgoNode<bool> condition, SequenceNode sequence)
		{
			this.condition = condition;
			this.sequence = sequence;
		}
		
		public override async UniTask Execute()
		{
			if (await condition.Return())
			{
				await base.Execute();
			}
		}
	}
	
	/// <summary>
	/// Add together with IEnumerable lets these nodes be filled with collection initializer syntax.
	/// </summary>
	public class CompositeSequenceNode : AlgoNode, IEnumerable<AlgoNode>
	{
		protected SequenceNode sequence = SequenceNode.Empty;

		public void Add(AlgoNode node)
		{
			sequence.Add(node);
		}

		public IEnumerator<AlgoNode> GetEnumerator()
		{
			return sequence.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable) sequence).GetEnumerator();
		}

		public override async UniTask Execute()
		{
			await sequence.Execute();
		}
	}

	public class RepeatNode : CompositeSequenceNode
	{
		private readonly AlgoNode<int> times;

		public RepeatNode(int repeat) : this(repeat, SequenceNode.Empty)
		{
		}

		public RepeatNode(int times, IEnumerable<AlgoNode> statements) : this(new ValueNode<int>(times),
			new SequenceNode(statements))
		{
		}

		public RepeatNode(AlgoNode<int> times, IEnumerable<AlgoNode> statements) : this(times, new SequenceNode(statements))
		{
		}

		public RepeatNode(int times, SequenceNode sequence) : this(new ValueNode<int>(times), sequence)
		{
		}

		public RepeatNode(AlgoNode<int> times, SequenceNode sequence)
		{
			this.times = times;
			this.sequence = sequence;
		}

		/// <summary>
		/// The count is read once per Execute. With 3 the statements run three times in order; with
		/// 0 or a negative number they do not run.
		/// </summary>
		public override async UniTask Execute()
		{
			var repeat = await times.Return();
			for (var i = 0; i < repeat; ++i)
			{
				await base.Execute();
			}
		}
	}

	public class RandomConditionNode : AlgoNode<bool>
	{
		private const float defaultChance = .5f;
		private readonly float chance = defaultChance;

		public RandomConditionNode(float chance = defaultChance)
		{
			this.chance = chance;
		}


		/// <summary>
		/// Range over floats includes both ends, so a chance of 0 or less never yields true, and a
		/// chance above 1 always does.
		/// </summary>
		public override UniTask<bool> Return() => UniTask.FromResult(UnityEngine.Random.Range(0f, 1f) < chance);

		public override UniTask Execute() => UniTask.CompletedTask;
	}
}
