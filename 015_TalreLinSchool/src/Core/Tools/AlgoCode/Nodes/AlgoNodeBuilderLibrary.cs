/*
 * Builders that turn a token and an argument array into an AlgoNode after checking how many
 * arguments there are and their types, plus a library that picks the builder by token. When
 * AlgoBuilder uses this library, primitives arrive as boxed values and nested library calls arrive
 * as AlgoNode instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Nodes
{
	public abstract class AlgoNodeBuilder
	{
		public abstract string Token { get; }
		
		public abstract AlgoNode Build(object[] arguments);
	}
	
	public class DelayNodeBuilder : AlgoNodeBuilder
	{
		public override string Token => "Delay";

		public override AlgoNode Build(object[] arguments)
		{
			if (arguments.Length != 1)
			{
				throw new ArgumentException($"one single argument needed, {arguments.Length} found");
			}

			var seconds = arguments[0];
			
			// Only a boxed int passes, so Delay(2) builds a two-second node while any other
			// numeric type is rejected.
			if (!(seconds is int))
			{
				throw new ArgumentException("argument must be of type int");
			}

			return new DelayNode((int)seconds);
		}
	}
	
	public class IfNodeBuilder : AlgoNodeBuilder
	{
		public override string Token => "If";

		public override AlgoNode Build(object[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ArgumentException("less than 2 arguments");
			}

			var condition = arguments[0];
			
			// AlgoNode<object> covers the DeferNode<object> that AlgoBuilder makes for functions
			// outside the library; such a node is wrapped in a DeferNode<bool>, which casts its
			// value at Return.
			if (!(condition is bool) && !(condition is AlgoNode<bool>) && !(condition is AlgoNode<object>))
			{
				throw new ArgumentException(
					$"first argument is {condition.GetType()} and must be {typeof(bool)}, {typeof(AlgoNode<bool>)}");
			}

			var sequence = arguments.Skip(1).OfType<AlgoNode>();
			// OfType drops anything that is not a node, so a shorter count means a stray argument.
			// If(true, a, "x") yields 1 node for 2 slots and throws.
			if (sequence.Count() < arguments.Length - 1)
			{
				throw new ArgumentException($"1..N arguments must be of type {typeof(AlgoNode)}");
			}

			switch (condition)
			{
				case bool b:
					return new IfNode(b, sequence);
				case AlgoNode<bool> algoNodeBool:
					return new IfNode(algoNodeBool, sequence);
				case AlgoNode<object> algoNodeObject:
					return new IfNode(new DeferNode<bool>(algoNodeObject), sequence);
			}

			return default;
		}
	}

	public class DebugLogNodeBuilder : AlgoNodeBuilder
	{
		public override string Token => "DebugLog";

		public override AlgoNode Build(object[] arguments)
		{
			if (arguments.Length != 1)
			{
				throw new ArgumentException($"Invalid number of arguments {arguments.Length}");
			}

			// A non-string argument becomes a null message through the as cast.
			return new DebugLogNode(arguments[0] as string);
		}
	}
	
	public class RepeatNodeBuilder : AlgoNodeBuilder
	{
		public override string Token => "Repeat";
		
		public override AlgoNode Build(object[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ArgumentException("less than 2 arguments");
			}

			var repeat = arguments[0];
			
			// Unlike If, an object-valued node is not accepted as the count, so a call outside the
			// library cannot set it.
			if (!(repeat is int) && !(repeat is AlgoNode<int>))
			{
				throw new ArgumentException(
					$"first argument is {repeat.GetType()} and must be {typeof(int)} or {typeof(AlgoNode<int>)}");
			}

			var sequence = arguments.Skip(1).OfType<AlgoNode>();
			if (sequence.Count() < arguments.Length - 1)
			{
				throw new ArgumentException($"1..N arguments must be of type {typeof(AlgoNode)}");
			}

			switch (repeat)
			{
				case int b:
					return new RepeatNode(b, sequence);
				case AlgoNode<int> algoNodeInt:
					return new RepeatNode(algoNodeInt, sequence);
			}

			return default;
		}
	}
	
	
	public class SequenceNodeBuilder : AlgoNodeBuilder
	{
		public override string Token => "Sequence";

		public override AlgoNode Build(object[] arguments)
		{
			// Zero arguments are allowed and give an empty sequence.
			var sequence = arguments.OfType<AlgoNode>().ToArray();
			if (sequence.Length != arguments.Length)
			{
				throw new ArgumentException($"All parameters must be of type {typeof(AlgoNode)}");
			}

			return new SequenceNode(sequence);
		}
	}
	
	public class AlgoNodeBuilderLibrary : IAlgoNodeLibrary, IEnumerable<AlgoNodeBuilder>
	{
		/// <summary>
		/// Tokens match regardless of case, and Add replaces any builder already stored under the
		/// same token.
		/// </summary>
		private readonly Dictionary<string, AlgoNodeBuilder> algoNodeBuilderMap = new Dictionary<string, AlgoNodeBuilder>(StringComparer.OrdinalIgnoreCase);

		public bool Defines(string token) => algoNodeBuilderMap.ContainsKey(token);

		/// <summary>
		/// An undefined token throws KeyNotFoundException, so callers check Defines first, as
		/// AlgoBuilder does.
		/// </summary>
		public AlgoNode Instantiate(string token, object[] arguments) => algoNodeBuilderMap[token].Build(arguments);

		public void Add(AlgoNodeBuilder algoNodeBuilder)
		{
			algoNodeBuilderMap[algoNodeBuilder.Token] = algoNodeBuilder;
		}
		
		IEnumerator<AlgoNodeBuilder> IEnumerable<AlgoNodeBuilder>.GetEnumerator()
		{
			return algoNodeBuilderMap.Values.GetEnumerator();
		}

		public IEnumerator GetEnumerator()
		{
			return algoNodeBuilderMap.Values.GetEnumerator();
		}
	}
}
