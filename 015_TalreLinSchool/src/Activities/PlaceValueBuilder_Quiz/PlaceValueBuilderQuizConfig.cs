/*
 * One place value quiz question: the expression to build, how the target is shown, what the arena
 * starts with and which tools are visible.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using JetBrains.Annotations;

namespace TalreLin.School.Activities.PlaceValueBuilder_Quiz
{
    [UsedImplicitly]
    public class PlaceValueBuilderQuizConfig : AchievementQuiz<PlaceValueBuilderQuizConfig, PlaceValueNumber, decimal>.Question
    {
        public string DisplayType { get; set; }

        public string QuizValue {  get;  set; }

        public float ArenaContent { get; set; }

        public bool DecimalMode { get; set; }
        public bool HideTrash { get; set; }

        public bool ShowPlaceValueViews { get; set; }

        public PlaceValueBuilderQuizConfig()
        {
            this.Back = 1;
            // Must name a DisplayTypeEnum member, because the quiz parses it with Enum.Parse
            // outside decimal mode.
            this.DisplayType = "Words";
            this.QuizValue = "25";
            // In decimal mode this is scaled by 1000 and rounded, so 0.25 starts the arena at 250.
            this.ArenaContent = 0;
            this.DecimalMode = false;
            this.HideTrash = false;
            this.ShowPlaceValueViews = false;
        }
    }
}
