/*
 * Holds a name and the per-pipe configs that MultiPipeBase writes in GetConfig and reads in
 * Configure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Pipes
{
	public class MultiplePipeConfig : IConfig
	{
		public string Name { get; set; }
		public List<PipeVlbConfig> Pipes { get; set; }
		public MultiplePipeConfig()
		{
			Pipes = new List<PipeVlbConfig>();
		}
	}
}
