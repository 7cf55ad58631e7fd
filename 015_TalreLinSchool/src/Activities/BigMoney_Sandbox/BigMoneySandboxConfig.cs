using System;
using UnityEngine;

using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.OppositeGame;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Core;
using TalreLin.School.Core.Tools.Pipes.PipeManagerFactory1D;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Pedagogy;
using TalreLin.School.Core.Pedagogy.ProgressionHelper.DialogCasualty;
using TalreLin.School.Core.Pedagogy.Progression;
using TalreLin.School.Core.Tools.ProgressBar;
using TalreLin.School.Core.Tools.Products;
using TalreLin.School.Core.Tools.Products.Handles.Scripts;
using TalreLin.School.Core.Tools.OrderingMachine;
using TalreLin.School.Core.Tools.OrderingMachine.OrderingMachineBlitz;
using TalreLin.School.Core.Tools.OrderingMachine.OrderingMachineBlitz.OMachineBlitzElevator;
using TalreLin.School.Core.Tools.OrderingMachine.OrderingMachineBlitz.OMachineBlitzExtendableArm;
using TalreLin.School.Core.Tools.Track;
using TalreLin.School.Core.Tools.Lift;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Nums;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Core.Tools.Products.Scripts;
using TalreLin.School.Core.Tools.Products.Scripts.ChasingDog;
using TalreLin.School.Core.Tools.OrderingMachine.OrderingMachineBlitz.OMachineBlitzPipes;
using TalreLin.School.Core.Tools.Products.PiecesOfCake.Scripts;
using TalreLin.School.Core.Tools.PigBabyFeeder;
using TalreLin.School.Core.Tools.PIggyBank;
using TalreLin.School.Activities.BigMoney_Sandbox;
 
namespace TalreLin.School.Activities.BigMoney_Sandbox
{
    /// <summary>
    /// LCoins and LBankNotes are lists of face values split on the shared separators; a null list
    /// leaves that pipe's default contents in place.
    /// </summary>
    [Serializable]
	public class BigMoneySandboxConfig : ActivitySandboxConfig
	{
        public string LCoins { get; set; }
        public string LBankNotes { get; set; }
        public int ValueMax { get; set; }



        public BigMoneySandboxConfig()
        {
            // The eraser is on by default in this sandbox.
            Eraser = true;
        }
	} 
}
