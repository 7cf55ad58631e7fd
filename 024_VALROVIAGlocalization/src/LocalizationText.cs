using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	/// <summary>
	/// A key - resource strings tuple.
	/// 
	/// Use this for localization.
	/// </summary>
	[System.Serializable]
	public class LocalizationText : Localization<string>
	{
		#region Constructors
		// Initializes the LocalizationText.
		public LocalizationText(string key, string resource)
		{
			this.key = key;
			this.resource = resource;
		}
		#endregion
		
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		/// <summary>
		/// TextArea shows a multi-line box in the inspector, 1 to 10 lines tall, for longer
		/// strings.
		/// </summary>
		[TextArea(1, 10), SerializeField]
		private string resource;

		/// <summary>
		/// Strings the resource.
		/// </summary>
		/// <value>The resource.</value>
		public override string Resource => resource;
		#endregion
	}
}
