/*
 * Loads PipeVlb prefabs by identifier from the resource bundle injected under the id "Pipes".
 */
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities.ResourceAsset;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes
{
	public class PipeVlbBk
	{
		[Inject(Id = "Pipes")]
		private ResourceBundle resourceBundle;

		public PipeVlb GetElement( string identifier )
		{
			return this.resourceBundle.Load<PipeVlb>( identifier );
		}
	}
}
