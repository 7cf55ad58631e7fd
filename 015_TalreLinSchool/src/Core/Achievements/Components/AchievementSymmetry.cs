/*
 * Compares the drawing state read from the injected SymmetryDraw with the serialized symmetryData
 * target, using SymmetryDrawData's Equals. PullState works the other way, overwriting the target
 * with whatever is currently drawn.
 */
using TalreLin.School.Activities.GeometryTransformation_Sandbox;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementSymmetry : AchievementComponent, IAchievementEvaluator, IAchievementStatePuller
    {
        [Inject]
        private SymmetryDraw symmetryDraw;

        [SerializeField]
        private SymmetryDrawData symmetryData;

        public bool Evaluate()
        {
            return symmetryDraw.GetSymmetryData().Equals(symmetryData);
        }

        public void PullState()
        {
            symmetryData = symmetryDraw.GetSymmetryData();
        }
    }
}
