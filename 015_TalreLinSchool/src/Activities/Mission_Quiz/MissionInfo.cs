/*
 * Quiz content stored as an editor asset. A mission holds a title, an ordered list of steps and a
 * final image. Each step holds a title and its questions. Each question holds its text, its answer
 * choices, the indexes of the correct choices within Answers, and whether several choices may be
 * picked. The getters hand out the stored lists themselves, so changes made through them alter the
 * asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Mission_Quiz
{
    [CreateAssetMenu(fileName = "MissionQuiz", menuName = "Studio Tools/Mission", order = 1)]
    public class MissionInfo : ScriptableObject
    {
        [SerializeField]
        private string missionTitle;
        [SerializeField]
        private List<MissionStep> steps = new List<MissionStep>();
        [SerializeField]
        private Sprite finalImage;

        public string MissionTitle => missionTitle;
        public List<MissionStep> Steps => steps;
        public Sprite FinalImage => finalImage;
    }

    [System.Serializable]
    public class MissionStep
    {
        [SerializeField]
        private string stepTitle;
        [SerializeField]
        private List<MissionQuestion> questions = new List<MissionQuestion>();

        public string StepTitle => stepTitle;
        public List<MissionQuestion> Questions => questions;
    }

    [System.Serializable]
    public class MissionQuestion
    {
        [SerializeField]
        private string question;
        [SerializeField]
        private List<MissionAnswers> answers = new List<MissionAnswers>();
        /// <summary>
        /// These are positions in answers. MissionStepQuestion compares selections against them as
        /// a set, so their order does not matter.
        /// </summary>
        [SerializeField]
        private List<int> correctAnswers = new List<int>();
        /// <summary>
        /// When false, picking a choice clears every other pick, leaving one answer at most.
        /// </summary>
        [SerializeField]
        private bool enableMultipleAnswers;

        public string Question => question;
        public List<MissionAnswers> Answers => answers;
        public List<int> CorrectAnswers => correctAnswers;
        public bool EnableMultipleAnswers => enableMultipleAnswers;
    }

    [System.Serializable]
    public class MissionAnswers
    {
        [SerializeField]
        private string textAnswer;
        [SerializeField]
        private Sprite spriteAnswer;
        public string TextAnswer => textAnswer;
        public Sprite SpriteAnswer => spriteAnswer;
    }
}
