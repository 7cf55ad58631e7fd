/*
 * Maps tokens to node types, with Do as a second name for Sequence, and builds each node by
 * letting a new Zenject container choose its constructor from the arguments bound to it.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace TalreLin.School.Core.Tools.AlgoCode.Nodes
{
	public class AlgoNodeLibrary : IAlgoNodeLibrary
	{
		private readonly Dictionary<string, System.Type> tokenTypeMap = new Dictionary<string, System.Type>(StringComparer.OrdinalIgnoreCase)
		{
			{"If", typeof(IfNode)},
			{"Repeat", typeof(RepeatNode)},
			{"DebugLog", typeof(DebugLogNode)},
			{"Sequence", typeof(SequenceNode)},
			{"Do", typeof(SequenceNode)}
		};
		
		private DiContainer container;
		
		public bool Defines(string token) => tokenTypeMap.ContainsKey(token);

		public AlgoNode Instantiate(string token, object[] arguments)
		{
			// A new container for each call keeps one call's argument bindings out of the next.
			container = new DiContainer();
			container.Bind(tokenTypeMap[token]).AsSingle();
			container.BindInstances(arguments);

			foreach (var argument in arguments)
			{
				if (argument is AlgoNode node)
				{
					container.Bind<AlgoNode>().FromInstance(node);					
				}
			}
			
			return container.Resolve(tokenTypeMap[token]) as AlgoNode;
		}
	}
}
