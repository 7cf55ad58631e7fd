/*
 * Configures the sandbox's pipe set from the config: each enabled flag adds its pipe name to the
 * list passed to MultiPipeBase.ConfigureMPipe, and then the maximum value is applied.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.Square100_Sandbox
{
    public class Square100Sbx : ActivitySandboxController<Square100SandboxConfig>
	{
		[UnityEngine.SerializeField]
		private MultiPipeBase m_MPipe;

		

		public override void ComputeConfig(Square100SandboxConfig config)
		{
            base.ComputeConfig(config);

            List<string> lBox = new List<string>();

			if (config.Pipe)
				lBox.Add("Pipe_Nums");
			if (config.Pipe1)
				lBox.Add("Pipe_Nums1");
			if (config.Pipe10)
				lBox.Add("Pipe_Nums10");

			MultiPipeBase.ConfigureMPipe(m_MPipe, lBox);
			m_MPipe.SetMaxValue(config.MaxValue);
		}
	}
}
