using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using UnityEngine;
using TalreLin.School.Core.Activities.Quiz;

namespace TalreLin.School.Activities.Sushi_Quiz
{
    public class SushiQuizConfig : ActivityQuizConfig
    {
        public bool BeltPipe { get; set; }

        /// Equation of the quiz
        public string QuizValue { get; set; }

        /// <summary>
        /// Two modes are currently supported :
        ///  - Keyboard : user is writing a number in a numerical input
        ///  - Manipulative : The submission of the answer is via a button
        /// </summary>
        public string AnswerMode { get; set; }

        /// <summary>
        /// Not read by SushiQuiz.
        /// </summary>
        public string InputMode { get; set; }

        /// What kind of sushi are going to be available to the user during the quiz
        public string SushiRep { get; set; }

        /// Sushi on the arena
        public string ArenaContent { get; set; }

        /// Is the left pipe to be displayed
        public bool SushiPipeVertical { get; set; }

        /// Is the top pipe to be displayed
        public bool SushiPipeHorizontal { get; set; }

        /// Is the Drag Creator on left place to be displayed
        public bool DragCreatorHorizontal { get; set; }

        /// Is the Drag Creator on top place to be displayed
        public bool DragCreatorVertical { get; set; }

        /// Is the trash can to be displayed
        public bool ShowTrash { get; set; }

        /// How quotitions are cognitively represented
        /// If you want to add more type of representation, please check
        /// - the Humanizer class and create the required Humanizer (with value under)
        /// - SushiDisplayerType for the naming
        public string QuizDisplayType { get; set; }

        /// Should the "partitive division" machine be displayed
        /// and what number ?
        /// 0 is hidden
        public string MachineDiv { get; set; }

        /// Should the "Spot" machine be displayed
        /// and what number ?
        /// 0 is hidden
        public string MachineSpot { get; set; }

        /// If the display is on manipulative mode
        /// and the user is doing a mistake
        /// should he be shown the manipulative
        public bool ManipulativeOnError { get; set; }

        /// <summary>
        /// Defaults: manipulative answer to 6 * 6, belt and trash shown, pipes, drag creators and
        /// machines off.
        /// </summary>
        public SushiQuizConfig() : base()
        {
            Back = 1;
            BeltPipe = true;
            QuizValue = "6 * 6";
            QuizDisplayType = "Numerical";
            AnswerMode = "Manipulative";
            ArenaContent = "";
            SushiRep = "MULT|ADD|BLOCK|APPLE";
            ManipulativeOnError = false;
            SushiPipeHorizontal = false;
            SushiPipeVertical = false;
            ShowTrash = true;
            DragCreatorHorizontal = false;
            DragCreatorVertical = false;
            MachineDiv = "0";
            MachineSpot = "0";

        }
    }
}
