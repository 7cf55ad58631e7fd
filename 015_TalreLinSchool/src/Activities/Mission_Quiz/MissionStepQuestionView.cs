/*
 * Builds the answer area for one quiz question. ComputeView sets the title, adding a localized
 * note when several answers are allowed, and removes the previous rows. It then creates buttons
 * through the Zenject container, in horizontal rows of at most five, and sets the root height from
 * the row count. Each button's onSelectedAnswer goes to OnAnswerSelected, which raises
 * onAnswerSelected with the index and selected flag. Answers exposes the buttons from the last
 * build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.Mission_Quiz {
    public class MissionStepQuestionView : MonoBehaviour {

        [Inject]
        private DiContainer factory;

        [SerializeField]
        private RectTransform rootTransform;

        [SerializeField]
        private Text questionTitle;

        [SerializeField]
        private MissionAnswerButton answerButtonPrefab;

        [SerializeField]
        private List<MissionAnswerButton> answers = new List<MissionAnswerButton>();

        [SerializeField]
        private RectTransform rootButtons;

        public List<MissionAnswerButton> Answers {
            get {
                return answers;
            }
        }

        public event Action<int, bool> onAnswerSelected;

        public void ComputeView(MissionQuestion _question) {

            questionTitle.text = _question.Question;

            if(_question.EnableMultipleAnswers) {
                questionTitle.text += " (" + TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get("Gym.MissionQuiz.MultipleAnswers") + ")";
            }

            GameObjectExtension.ClearAllChild(rootButtons.gameObject);
            this.answers.Clear();

            GameObject currenthLine = null;
            int currentLineIndex = 0;
            for (int i = 0; i < _question.Answers.Count; i++) {

                // A new row starts every fifth answer: 12 answers open rows at i = 0, 5 and 10,
                // giving 3 rows.
                if(i % 5 == 0) {
                    // i % 5 is 0 whenever this runs, so every row gets the name ButtonLine0.
                    currenthLine = new GameObject("ButtonLine"+(i % 5));
                    currenthLine.transform.SetParent(this.rootButtons.transform);
                    currenthLine.transform.localScale = Vector3.one;

                    HorizontalLayoutGroup layoutGroup = currenthLine.AddComponent<HorizontalLayoutGroup>();
                    layoutGroup.spacing = 8f;
                    layoutGroup.childAlignment = TextAnchor.UpperCenter;
                    // The buttons keep their own width, while the row stretches their height to
                    // fill it.
                    layoutGroup.childControlWidth = false;
                    layoutGroup.childControlHeight = true;
                    layoutGroup.childForceExpandWidth = false;
                    layoutGroup.childForceExpandHeight = true;

                    currentLineIndex++;

                }


                MissionAnswers content = _question.Answers[i];
                // Instantiating through the DiContainer lets the button's own injected fields be
                // filled.
                MissionAnswerButton answerBtn = factory.InstantiatePrefabForComponent<MissionAnswerButton>(this.answerButtonPrefab);
                // currenthLine is never null here, because i = 0 always creates a row first; with
                // no answers the loop does not run.
                answerBtn.transform.SetParent(currenthLine.transform);
                answerBtn.transform.localScale = Vector3.one;
                answerBtn.Compute(content.TextAnswer, content.SpriteAnswer, i);
                answerBtn.onSelectedAnswer += this.OnAnswerSelected;
                this.answers.Add(answerBtn);
            }

            // The height is 90 per row plus 60, so 3 rows give 330 and no answers give 60.
            this.rootTransform.sizeDelta = new Vector2(0, (90 * (float)currentLineIndex)+60);
        }


        protected void OnAnswerSelected(int _index, bool _selected) {

            // The check avoids a null call when nothing has subscribed.
            if(this.onAnswerSelected != null) {
                this.onAnswerSelected(_index, _selected);
            }
        }
    }
}
