/*
 * Settings for a PipeVlb, read by its Configure and filled by its GetConfig; the constructor
 * supplies the defaults used when a field is not set otherwise.
 */
using System;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.Pipes
{
	public class PipeVlbConfig: IConfig
	{
		public String Name { get; set; }
		public Int32 MaxValue { get; set; }
		public Boolean AddEatbale { get; set; }
		public Boolean UseContainer { get; set; }
		public Boolean AllowExplode { get; set; }
		public Int32 Increment { get; set; }
		public Single ForceValue { get; set; }
		public String Rep { get; set; }
		public String OutPut { get; set; }
		public Boolean MaxIsLocale { get; set; }
		public Int32 MaxAtOnce { get; set; }
		public Boolean Repack { get; set; }
		public VlbCtnConfig CtnConf { get; set; }
		public String PipeViewRepresentation { get; set; }
		public Boolean ForceMultipleCreationWithInputTools { get; set; }

		/// <summary>
		/// Default values
		/// </summary>
		public PipeVlbConfig()
		{
			// -1 means no limit, because PipeVlb applies MaxValue and MaxAtOnce only when they are
			// >= 0.
			this.MaxValue = -1;
			this.AddEatbale = false;
			this.UseContainer = false;
			this.AllowExplode = false;
			this.Increment = 1;
			// A ForceValue of 0 makes the pipe count clicks by Increment instead of creating a
			// fixed amount.
			this.ForceValue = 0;
			// Rep and OutPut hold names without the "Vlb_" prefix, which ValueableBk resolves to
			// prefabs.
			this.Rep = "NumsSquare";
			this.OutPut = "NumsEat";
			this.MaxAtOnce = -1;
			this.Repack = true;
			this.CtnConf = new VlbCtnConfig();
			this.PipeViewRepresentation = "";
			this.ForceMultipleCreationWithInputTools = false;
		}
	}
}
