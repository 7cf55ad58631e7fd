/*
 * Holds serializable settings for a money sandbox: text lists of coin and banknote values and a
 * maximum value, read by ScBigMoney. The constructor turns on the inherited Eraser option.
 */
using System;
using UnityEngine;

using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Nums;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Activities.BigMoney_Sandbox;
 
namespace TalreLin.School.Activities.BigMoney_Sandbox
{
    [Serializable]
	public class BigMoneySandboxConfig : ActivitySandboxConfig
	{
        /// <summary>
        /// Integer lists split on separators; ScBigMoney prefixes each value with Coins_ or
        /// BankNotes_.
        /// </summary>
        public string LCoins { get; set; }
        public string LBankNotes { get; set; }
        public int ValueMax { get; set; }



        public BigMoneySandboxConfig()
        {
            Eraser = true;
        }
	} 
}
