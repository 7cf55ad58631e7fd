/*
 * Speaks the target long-addition state as a three-word number sentence, e.g. value1 12,
 * subtraction, value2 5 gives "12", "MINUS", "5".
 */
using System.Collections.Generic;
using VALROVIA.Achievements;
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts;
using UnityEngine;
using TalreLin.School.Activities.LongAddition_Sandbox;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementLongAddition : AchievementComponent<LongAdditionState>, VALROVIA.Achievements.IAchievementAudioPlayer
    {
        /// <summary>
        /// Static, so all instances share it: only one such sentence plays at a time across every
        /// achievement of this type.
        /// </summary>
        private static int numberSoundLastSentenceId = -1;
        NbrSoundMgr numberSound = new NbrSoundMgr();

        public void Play()
        {
            if (NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
                return;
            List<string> list = new List<string>() {
                Target.value1.ToString(),
                Target.isAddition ? "PLUS" : "MINUS",
                Target.value2.ToString(),
            };
            numberSoundLastSentenceId = NbrSoundMgr.PlayNumberSentence(list, NbrSoundMgr.Option.BASE);
        }
    }
}
