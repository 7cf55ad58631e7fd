/*
 * Base for sushi-array achievements. It holds the injected board-state source, a serialized target
 * snapshot and the expression string that subclasses read in Initialize. PullState copies the live
 * board into target, and PushState sends target back to the source to rebuild the board.
 * Subclasses supply Evaluate and Initialize.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.Core;
using VALROVIA.Entities;
using Zenject;

namespace TalreLin.School.Activities.SushiArray_Sandbox.Achievements
{
    public abstract class AchievementSushiArray : AchievementComponent, 
    IAchievementStateEvaluator<List<SushiModel>>, IAchievementTarget<List<SushiModel>>, IAchievementSource<List<SushiModel>>, 
    IAchievementStatePuller<List<Sushi>>, IAchievementStatePusher<List<Sushi>>, IInitializable
    {
        #region private fields and properties

        /// <summary>
        /// Optional = false makes Zenject injection fail when no
        /// IStateable&lt;List&lt;SushiModel&gt;&gt; is bound, so source is set before any method
        /// runs.
        /// </summary>
        [Inject(Optional = false)]
        protected IStateable<List<SushiModel>> source;
        [SerializeField]
        protected List<SushiModel> target;
        [SerializeField]
        protected string expression;
        

        #endregion

        #region public methods

        public abstract bool Evaluate();

        public abstract void Initialize();

        #endregion

        #region Interface implementation

        public List<SushiModel> Target { get => target; set => target = value; }
        public IStateable<List<SushiModel>> Source { get => source; set => source = value; }
        public string Expression
        { 
            get => expression;
            set => expression = value;
        }

        /// <summary>
        /// Replaces target with the current board state; a later PushState restores that snapshot.
        /// </summary>
        public void PullState() { 
            target = source.GetState();
        }

        public void PushState() {
            source.SetState(target);
        }

        #endregion
    }
}
