/*
 * Settings for the sign sandbox: which valuable pipes feed both sides, whether coins are added, a
 * maximum value, equals-only sign display and whether equation text is shown.
 */
namespace TalreLin.School.Activities.Sign_Sandbox
{
    public class SignSandboxConfig : TalreLin.School.Core.Activities.ActivitySandboxConfig
    {
        public bool Nums { get; set; }
        public bool NumsModel { get; set; }
        public bool Number { get; set; }
        public bool Number10 { get; set; }
        public bool Dice { get; set; }
        public bool Coins { get; set; }
        public bool Present { get; set; }
        public int MaxValue { get; set; }
        public bool EqualOnly { get; set; }
        public bool Equation { get; set; }
        /// <summary>
        /// Defaults enable the eraser, every valuable source and coins, show the equation text,
        /// keep full sign comparison and set MaxValue to -1.
        /// </summary>
        public SignSandboxConfig()
        {
            Eraser = true;
            Number10 = true;
            Dice = true;
            Nums = true;
            NumsModel = true;
            Number = true;
            MaxValue = -1;
            Coins = true;
            Present = true;
            EqualOnly = false;
            Equation = true;
        }
    }
}
