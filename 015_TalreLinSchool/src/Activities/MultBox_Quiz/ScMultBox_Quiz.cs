/*
 * Quiz controller for the multiplication box that leaves the base quiz flow as it is and adds
 * editor-only keyboard shortcuts; its config type adds no settings.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;

namespace TalreLin.School.Activities.MultBox_Quiz
{
    public class ScMultBox_Quiz : ActivityQuizController<MultBoxQuizConfig>
    {
        public override void ComputeConfig(MultBoxQuizConfig config)
        {
            base.ComputeConfig(config);
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();
            // Only when running inside the editor, and after the base update has run, W forces a
            // wrong answer and R forces a right answer through the base quiz handlers.
            if (Application.isEditor)
            {
                if(Input.GetKeyDown(KeyCode.W))
                {
                    WrongAnswer();
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    RightAnswer();
                }
            }
        }
    }

    public class MultBoxQuizConfig : ActivityQuizConfig
    {

    }
}
