/*
 * Holds an AlgoDraw quiz's data as strings: DrawBoard is a Resources path and Code is expression
 * source. Initialize loads the asset, throwing ArgumentException when it is missing, instantiates
 * a copy, and parses Code into Expression; TargetDrawBoard and Expression are usable only after
 * that call.
 */
using System;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.DrawBoard;
using UnityEngine;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Activities.AlgoDraw_Quiz
{
    public class AlgoDrawQuizConfig :
        ActivityQuizConfig, IInitializable
    {
        public string DrawBoard { get; set; }
        
        public string Code { get; set; }

        private DrawBoardStateAsset targetDrawBoard;
        public DrawBoardState TargetDrawBoard => targetDrawBoard.state;
        
        public Expression Expression  { get; private set; }

        public AlgoDrawQuizConfig()
        {
            // Lock tools
            ControlHelp = false;
            ControlTool = false;
            
            // Lock back
            Back = 1;
        }

        public void Initialize()
        {
            var drawBoardAsset = Resources.Load<DrawBoardStateAsset>(DrawBoard);
            if (!drawBoardAsset)
                throw new ArgumentException(
                    $"DrawBoard with asset path {DrawBoard} does not exist");
            
            // Instantiate gives this config its own copy rather than the loaded asset itself.
            targetDrawBoard = UnityEngine.Object.Instantiate(drawBoardAsset);

            Expression = new Expression(Code);
        }
    }
}
