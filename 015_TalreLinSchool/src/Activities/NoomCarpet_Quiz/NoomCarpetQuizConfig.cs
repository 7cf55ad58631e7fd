namespace TalreLin.School.Activities.NoomCarpet_Quiz
{
	using TalreLin.School.Core.Activities;

	public class NoomCarpetQuizConfig : ActivityQuizConfig
	{
		#region PUBLIC_PROPERTIES

		/// <summary>
		/// Represaentation of the system : "{'LOCAL_LIST', 'NUMBER'}"
		/// </summary>
		public string InputRep
		{
			get;
			set;
		}

		/// <summary>
		/// Width of the wall
		/// </summary>
		public int WallBase
		{
			get;
			set;
		}
		
		/// <summary>
		/// LBricRep
		/// </summary>
		public string LBricRep
		{
			get;
			set;
		}
		
		/// <summary>
		/// LDeckValue
		/// </summary>
		public string LDeckValue
		{
			get;
			set;
		}
		
		#endregion
	}
}
