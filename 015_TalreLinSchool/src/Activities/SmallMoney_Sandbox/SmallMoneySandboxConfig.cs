/*
 * Config for the money sandbox. The coin and banknote lists are separator-delimited strings of
 * values, and the constructor turns the eraser on, the control tool off, and PipeGivesOnlyMax off.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.SmallMoney_Sandbox
{
	public class SmallMoneySandboxConfig : ActivitySandboxConfig
    {
	    public string LCoins { get; set; }
        public string LBankNotes { get; set; }
        public int ValueMax { get; set; }
        public bool PipeGivesOnlyMax { get; set; }

	    public SmallMoneySandboxConfig()
	    {
	        this.Eraser = true;
	        PipeGivesOnlyMax = false;
	        ControlTool = false;
	    }

    }
}
