/*
 * Holds the Resources path of the target board for an AlgoDraw sandbox, with help and tools off by
 * default. Initialize loads that asset, throwing ArgumentException when it is missing, and keeps
 * an instantiated copy; reading TargetDrawBoard before Initialize dereferences a null field.
 */
using System;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.DrawBoard;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.AlgoDraw_Sandbox
{
    public class AlgoDrawSandboxConfig :
        ActivitySandboxConfig, IInitializable
    {
        public string TargetDrawBoardAssetPath { get; set; }
        
        private DrawBoardStateAsset targetDrawBoard;

        public DrawBoardState TargetDrawBoard => targetDrawBoard.state;

        public AlgoDrawSandboxConfig()
        {
            // Disable tools by default
            ControlHelp = false;
            ControlTool = false;
        }

        public void Initialize()
        {
            var drawBoardAsset = Resources.Load<DrawBoardStateAsset>(TargetDrawBoardAssetPath);
            if (!drawBoardAsset)
                throw new ArgumentException(
                    $"DrawBoard with asset path {TargetDrawBoardAssetPath} does not exist");
            
            targetDrawBoard = UnityEngine.Object.Instantiate(drawBoardAsset);
        }
    }
}
