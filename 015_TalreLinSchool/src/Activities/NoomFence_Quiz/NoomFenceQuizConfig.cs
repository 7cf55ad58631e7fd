/*
 * Holds the fence quiz settings, with constructor defaults: Back set to 1, arena content "4",
 * Manipulative answer mode, quiz value "25", and the manipulative shown at start.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NoomFence_Quiz
{
	public class NoomFenceQuizConfig : ActivityQuizConfig
	{
		#region Accessors
		public string ArenaContent { get; set; }
		public string AnswerMode { get; set; }
		public string QuizValue { get; set; }
		public bool ManipulativeAtStart { get; set; }
		#endregion

		#region Class own
		public NoomFenceQuizConfig() : base()
		{
			Back = 1;

			ArenaContent = "4";
			AnswerMode = "Manipulative";
			QuizValue = "25";
			ManipulativeAtStart = true;
		}
		#endregion
	}
}
