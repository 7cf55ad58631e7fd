/*
 * Settings for one equation quiz round: the equation template with parameters a, b and x, the
 * range these are drawn from, the representation names, layout flags and the input kind.
 * EquationQuiz writes Rslt when it solves the equation.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Equation_Quiz
{
    public class EquationQuizConfig : ActivityQuizConfig
    {
        public string RepVar1 { get; set; }
        public string RepVar2 { get; set; }
        public string RepX { get; set; }
        public bool IsVert { get; set; }
        public bool ShowEqual { get; set; }
        public bool ShowSign { get; set; }
        public bool IsAppended { get; set; }
        public string Input { private get; set; }

        public enum InputType
        {
            Deck,
            Pipe,
            Keyboard
        }

        public InputType CurrentInputType
        {
            get
            {
                // TryParse ignores case; a missing or unknown Input leaves the default value,
                // Deck.
                System.Enum.TryParse<InputType>(Input, true, out InputType type);
                return type;
            }
        }

        public string LInputRep { get; set; }
        public string Eqt { get; set; }
        public int Rslt { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }

        public int DRangeMin { get; set; }
        public int DRangeMax { get; set; }

        public EquationQuizConfig()
        {
            ShowSign = true;
            // -1 makes the deck range follow the solved result.
            DRangeMin = -1;
            DRangeMax = -1;
        }


    }
}
