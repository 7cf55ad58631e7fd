/*
 * Sets a node view's displayed token text from a localization lookup on the configured key and the
 * node's token; views that do not display tokens are left untouched.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
	public class AlgoNodeTextLocalizerDefinition : AlgoCodeNodeViewDefinitionComponent,
		IAlgoCodeNodeViewInitializer<IAlgoCodeTokenDisplayer>
	{
		[SerializeField]
		private string localizationKey;

		public void Initialize(IAlgoCodeTokenDisplayer nodeView)
		{
			nodeView.TokenText = LegacyLocalizationManager.Get(localizationKey, nodeView.Token);
		}
		
		public void Initialize(IAlgoCodeNodeView nodeView)
		{
			if (nodeView is IAlgoCodeTokenDisplayer view)
			{
				Initialize(view);
			}
		}
	}
}
