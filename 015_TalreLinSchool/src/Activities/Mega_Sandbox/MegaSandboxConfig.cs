/*
 * Mega sandbox options kept as flat properties. Most are bool toggles, while MaxValue, BoxLimit
 * and MaxAtOnce are ints. The constructor sets only some of them, and each toggle it leaves alone
 * keeps the C# default of false.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Mega_Sandbox
{
    public class MegaSandboxConfig : ActivitySandboxConfig
    {
        public bool Number1 { get; set; }
        public bool Number10 { get; set; }

        public bool Nums { get; set; }
        public bool Nums1 { get; set; }
        public bool Nums5 { get; set; }
        public bool Nums10 { get; set; }
        public bool NoomFence { get; set; }

        public bool NumsModel { get; set; }

        public bool BoxSgl { get; set; }
        public bool BoxDlb { get; set; }

        public bool BoxSgl0 { get; set; }
        public bool BoxDlb0 { get; set; }
        public bool BoxDlb2 { get; set; }

        public bool Doigts { get; set; }
        public bool Domino { get; set; }


        public bool Coins { get; set; }

        public bool CoinsSimple { get; set; }

        
        public bool Pommes { get; set; }
        public bool Papillons { get; set; }
        public bool Voitures { get; set; }
        public bool CowBoys { get; set; }
        public bool Arbres { get; set; }
        public bool Animaux { get; set; }

        public int MaxValue { get; set; }

        public bool CapsSgl { get; set; }
        public bool CapsDbl { get; set; }
        public bool Levier { get; set; }

        public bool DecomposeTen { get; set; }

        public int BoxLimit { get; set; }
        public int MaxAtOnce { get; set; }

        public bool NumX { get; set; }
        public bool Dede { get; set; }
        public bool Patti { get; set; }


        /// <summary>
        /// Turns on DecomposeTen, CapsSgl, CapsDbl and Levier and sets NumX, Dede and Patti off.
        /// The three int options start at -1. Of the inherited settings, Eraser, ControlTool and
        /// ControlInputMode are turned on and ControlHelp off. Any property not named here, such as
        /// Coins or Pommes, stays false.
        /// </summary>
        public MegaSandboxConfig()
        {
            DecomposeTen = true;
            MaxValue = -1;
            CapsSgl = true;
            CapsDbl = true;
            Levier = true;
            BoxLimit = -1;
            MaxAtOnce = -1;
            NumX = false;
            Dede = false;
            Patti = false;
            Eraser = true;
            ControlTool = true;
            ControlInputMode = true;
            ControlHelp = false;
        }
    }
}
