/*
 * Holds the player's picks for one question. CreateQuestion resets the picks and asks the view to
 * build answer tiles. The view's answer events arrive in OnAnswerSelected, which updates the pick
 * list and then raises onAnswerSelected so the controller can re-check the step. IsValid compares
 * the picks with the correct indexes, and ForceValidAnswers overwrites both the picks and the
 * tiles with them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Zenject;

namespace TalreLin.School.Activities.Mission_Quiz
{
    
    public class MissionStepQuestion : MonoBehaviour
    {
        private MissionQuestion question;
        [SerializeField]
        private MissionStepQuestionView view;

        private List<int> selectedAnswers = new List<int>();

        public event Action<MissionStepQuestion> onAnswerSelected;

        public List<int> SelectedAnswers => selectedAnswers;
        public MissionQuestion Question => question;

        private void Awake()
        {
            // Subscribed once in Awake, so the view forwards clicks for every question this object
            // is later given.
            view.onAnswerSelected += OnAnswerSelected;
        }

        public void CreateQuestion(MissionQuestion _question)
        {
            selectedAnswers.Clear();
            question = _question;
            view.ComputeView(_question);
        }
        protected void OnAnswerSelected(int _index, bool _selected)
        {
            if (question.EnableMultipleAnswers)
            {
                if (_selected && !selectedAnswers.Contains(_index))
                {
                    selectedAnswers.Add(_index);
                }
                else if (!_selected)
                {
                    selectedAnswers.Remove(_index);
                }
            }
            else
            {
                // In single-pick mode every tile is cleared, then only the clicked one is
                // reselected if it was turned on, so clicking the picked tile leaves nothing
                // picked. The event index is used as the position in view.Answers.
                selectedAnswers.Clear();
                view.Answers.ForEach(x => x.SetSelectState(false));
                if (_selected)
                {
                    view.Answers[_index].SetSelectState(true);
                    selectedAnswers.Add(_index);
                }

            }
            if (onAnswerSelected != null) onAnswerSelected(this);
        }

        public bool IsValid()
        {
            var isValid = false;
            // The sizes must match and each list must contain the other's entries. Example: picks
            // {3,1} against correct {1,3} pass, while picks {1} against {1,3} fail on count.
            if (selectedAnswers.Count == question.CorrectAnswers.Count)
            {
                isValid = true;
                for (int i = 0; i < selectedAnswers.Count; i++)
                {
                    if (!question.CorrectAnswers.Contains(selectedAnswers[i]))
                    {
                        isValid = false;
                        break;
                    }
                }
                for (int i = 0; i < question.CorrectAnswers.Count; i++)
                {
                    if (!selectedAnswers.Contains(question.CorrectAnswers[i]))
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            return isValid;
        }

        public void ForceValidAnswers()
        {
            selectedAnswers.Clear();
            // Every correct index must be a valid position in view.Answers for the tile update
            // below.
            selectedAnswers.AddRange(question.CorrectAnswers);
            view.Answers.ForEach(x => x.SetSelectState(false));
            selectedAnswers.ForEach(x => view.Answers[x].SetSelectState(true));
        }

    }
}
