namespace TalreLin.School.Activities.NoomCarpet_Sandbox
{
    /* NumCarpetSbx API*/
    using TalreLin.School.Core.Activities;

    /// <summary>
    /// Config for the sandbox mode
    /// </summary>
    public class NumCarpetSandboxConfig : ActivitySandboxConfig
    {
		#region PUBLIC_PROPERTIES

		/// <summary>
		/// Number of array of the numbers
		/// </summary>
		public int MaxAtOnce
        {
            get;
            set;
        }

		#endregion

		#region PUBLIC_CONSTRUCTOR

		/// <summary>
		/// Config constructor
		/// </summary>
		public NumCarpetSandboxConfig() : base()
        {
            // The sandbox turns the eraser on by default and allows up to 100 at once unless the
            // config overrides it.
            Eraser = true;
            MaxAtOnce = 100;
        }

		#endregion

	}
}
