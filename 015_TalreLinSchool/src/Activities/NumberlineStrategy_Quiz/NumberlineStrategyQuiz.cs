/*
 * Drives one strategy quiz activity on the number line. For each incoming config it picks the
 * serialized quiz component whose QuizType matches the config's solve type, then sets the validate
 * button sprite and the equation view toggle, and hands the config to that quiz. A right answer
 * from the quiz plays the end feedback animation, and only when that animation ends does the base
 * RightAnswer run. A wrong answer goes straight to WrongAnswer. The quiz's answer callbacks are
 * attached per config and detached when the config changes or the object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using VALROVIA.NumberLine.Strategy;
using Zenject;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz
{
  public class NumberlineStrategyQuiz : ActivityQuizController<NumberlineStrategyQuizConfig>
  {
    [SerializeField]
    private List<NumberLineStrategyQuizBase> strategyQuizzes = new List<NumberLineStrategyQuizBase>();
    [Inject]
    private FeedbackPlayer endAnim;
    [SerializeField]
    private StrategyEquationViewToggle equationViewToggle;
    private NumberLineStrategyQuizBase currentQuiz;
    [SerializeField]
    private Image quizTextBoxButtonImage;
    [SerializeField]
    private Sprite validateDefaultSprite;
    [SerializeField]
    private Sprite validateKeyboardSprite;

    protected override void StartInternal()
    {
      base.StartInternal();
      // This subscription links the end of the feedback animation to the base right-answer
      // handling. It is removed in OnDestroy.
      this.endAnim.End += new FeedbackPlayer.AnimationPlayerEvent(this.RightAnswer);
    }

    public override void ComputeConfig(NumberlineStrategyQuizConfig config)
    {
      base.ComputeConfig(config);
      // Coroutines from the previous question are stopped before the quiz is swapped. This keeps
      // them from acting on the new one.
      this.StopAllCoroutines();
      if (currentQuiz != null)
      {
        this.currentQuiz.Reset();
        // The previous quiz is reset and its callbacks are detached before a new quiz is chosen.
        // Otherwise a quiz reused across configs would add the same handlers again and fire twice.
        // Removing a freshly built delegate works because delegates compare equal by target and
        // method.
        this.currentQuiz.OnRightAnswer = (Action) Delegate.Remove(this.currentQuiz.OnRightAnswer, new Action(this.OnQuizRightAnswer));
        this.currentQuiz.OnWrongAnswer = (Action) Delegate.Remove(this.currentQuiz.OnWrongAnswer, new Action(this.WrongAnswer));
      }
      this.ConfigureNewQuiz(config);
    }

    private void ConfigureNewQuiz(NumberlineStrategyQuizConfig _conf)
    {
      NumberlineStrategySolveType quizType = _conf.OuizSolveType;
      // Only the Solve type gets the keyboard sprite; every other type gets the default validate
      // sprite.
      this.quizTextBoxButtonImage.sprite = quizType != NumberlineStrategySolveType.Solve ? this.validateDefaultSprite : this.validateKeyboardSprite;
      // If no serialized quiz matches the type, an exception is thrown before any callback is
      // attached or any view is changed.
      this.currentQuiz = this.SelectQuiz(quizType);
      if (currentQuiz == null)
        throw new Exception("NumberLineStrategy Quiz : No quiz controller found for " + _conf.QuizSolveType);
      this.equationViewToggle.Disable(_conf.DisableEquationView);
      this.currentQuiz.OnRightAnswer = (Action) Delegate.Combine(this.currentQuiz.OnRightAnswer, new Action(this.OnQuizRightAnswer));
      this.currentQuiz.OnWrongAnswer = (Action) Delegate.Combine(this.currentQuiz.OnWrongAnswer, new Action(this.WrongAnswer));
      this.currentQuiz.ConfigureQuiz(_conf);
    }

    /// <summary>
    /// Returns the first quiz in list order whose QuizType matches, or null when none does.
    /// </summary>
    private NumberLineStrategyQuizBase SelectQuiz(NumberlineStrategySolveType _type)
    {
      NumberLineStrategyQuizBase sq = null;
      for (int index = 0; index < this.strategyQuizzes.Count; ++index)
      {
        if (this.strategyQuizzes[index].QuizType == _type)
        {
          sq = this.strategyQuizzes[index];
          break;
        }
      }
      return sq;
    }

    /// <summary>
    /// The right answer is only signalled here; RightAnswer itself runs from the animation's End
    /// event.
    /// </summary>
    private void OnQuizRightAnswer() => this.endAnim.Play();

    /// <summary>
    /// Detaches the same handlers that ConfigureNewQuiz and StartInternal attached, so the quiz and
    /// the feedback player stop calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
      if (currentQuiz != null)
      {
        this.currentQuiz.OnRightAnswer = (Action) Delegate.Remove(this.currentQuiz.OnRightAnswer, new Action(this.OnQuizRightAnswer));
        this.currentQuiz.OnWrongAnswer = (Action) Delegate.Remove(this.currentQuiz.OnWrongAnswer, new Action(this.WrongAnswer));
      }
      this.endAnim.End -= new FeedbackPlayer.AnimationPlayerEvent(this.RightAnswer);
    }
  }
}
