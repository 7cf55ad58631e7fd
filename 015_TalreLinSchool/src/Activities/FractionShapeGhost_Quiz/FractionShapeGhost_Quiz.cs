/*
 * Runs a quiz in which the player cuts a circle with the scissor tool and moves pieces onto a
 * FractionPartDropArea showing the target fraction. StartInternal selects the scissor and move
 * handlers and subscribes to their events. ComputeConfig loads the circle config, replaces the
 * circle and sets the target. Cut pieces are reparented under rootCircle, and a circle spawned by
 * merging pieces becomes the current circle. The drop area judges each drop and calls Answer.
 */
using TalreLin.School.Activities.FractionShape_Sandbox.InputTools;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using VALROVIA.FractionTool.Circle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.FractionTool;
using VALROVIA.InputEventSystem;
using Zenject;

namespace TalreLin.School.Activities.FractionShapeGhost_Quiz
{
    public class FractionShapeGhost_Quiz : ActivityQuizController<FractionShapeGhostQuizConfig>
    {
        [Inject]
        DiContainer factory;
        [Inject]
        IInputEventSystem inputEventSystem;

        [SerializeField]
        CircleFractionable circlePrefab;
        [SerializeField]
        InputEventControllerScissor inputScissor;
        [SerializeField]
        InputEventControllerMove inputMove;

        /// <summary>
        /// Set in ComputeConfig; SetCurrentCircle reads it, so ComputeConfig must run before any
        /// circle is registered.
        /// </summary>
        FractionShapeGhostQuizConfig currentConfig;

        CircleFractionable currentCircle;
        [SerializeField]
        GameObject rootCircle;

        [SerializeField]
        FractionPartDropArea dropArea;


        [SerializeField]
        FeedbackPlayer animEnd;

        /// <summary>
        /// Loaded for each question from the FractionShapeGhostQuiz resource folder, falling back
        /// to defaultCircleConfig when the asset is missing.
        /// </summary>
        CircleFractionConfig circleConfig;
        [SerializeField]
        CircleFractionConfig defaultCircleConfig;

        protected override void StartInternal()
        {
            base.StartInternal();

            inputEventSystem.SelectInputHandler(inputScissor);
            inputEventSystem.SelectInputHandler(inputMove);
            inputScissor.onCirclePartsCreated += RegisterCirclePart;
            dropArea.onCirclePartDroped += Answer;
        }


        public override void ComputeConfig(FractionShapeGhostQuizConfig config)
        {
            base.ComputeConfig(config);
            currentConfig = config;
            circleConfig = Resources.Load<CircleFractionConfig>("FractionShapeGhostQuiz/" + config.CircleConfig);
            if (circleConfig == null)
                circleConfig = defaultCircleConfig;
            // Clears pieces and circles left from the previous question.
            rootCircle.ClearAllChild();
            if (currentCircle != null)
            {
                Destroy(currentCircle.gameObject);
            }
            CircleFractionable instance = factory.InstantiatePrefabForComponent<CircleFractionable>(circlePrefab);
            // Must come after currentConfig and circleConfig are set, because SetCurrentCircle
            // uses both.
            SetCurrentCircle(instance);
            dropArea.SetFraction(config.NumeratorQuiz, config.DenominatorQuiz);
            // The target is drawn at the same diameter as the circle config.
            dropArea.SetDiameter(circleConfig.CircleDiameter);
        }


        void Answer(CirclePartFraction _circleParts, bool _correct)
        {
            StartCoroutine(AnswerAnim(_correct));
        }

        IEnumerator AnswerAnim(bool _correct)
        {
            if (_correct)
            {
                // Both tools are unselected during the end animation and selected again before
                // RightAnswer.
                inputEventSystem.UnselectInputHandler(inputMove);
                inputEventSystem.UnselectInputHandler(inputScissor);
                animEnd.Play();
                while (animEnd.IsPlaying())
                    yield return null;
                yield return new WaitForSeconds(0.5f);
                inputEventSystem.SelectInputHandler(inputMove);
                inputEventSystem.SelectInputHandler(inputScissor);
                RightAnswer();
            }
            else
            {
                // A wrong drop only shows the error and plays the sound; neither handler is
                // unselected.
                errorNotifier.DisplayError();

                SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f);
            }
            yield return null;
        }


        void RegisterCirclePart(List<CirclePartFraction> _circleParts)
        {
            _circleParts.ForEach(x =>
            {
                // Parenting under rootCircle lets ComputeConfig's ClearAllChild remove the pieces
                // with the next question.
                x.transform.SetParent(rootCircle.transform);

                CirclePartFractionMerger merger = x.gameObject.GetComponentRecu<CirclePartFractionMerger>();
                if (merger != null)
                {
                    // A circle spawned by merging pieces becomes the current circle through
                    // RegisterCircleMerged.
                    merger.onCircleSpawned += RegisterCircleMerged;
                }
            });

        }

        void RegisterCircleMerged(CircleFractionable _circle)
        {
            SetCurrentCircle(_circle);
        }

        void SetCurrentCircle(CircleFractionable _circle)
        {
            currentCircle = _circle;

            currentCircle.transform.SetParent(rootCircle.transform);
            currentCircle.transform.localPosition = Vector3.zero;
            currentCircle.transform.localScale = Vector3.one;

            // Clears the move controller's rejectedGameObject list so that it holds only the
            // current circle.
            inputMove.rejectedGameObject.Clear();
            inputMove.rejectedGameObject.Add(currentCircle.gameObject);

            // When the config disables denominator control, the circle's CircleLineDivider is
            // switched off.
            if (!currentConfig.DenominatorController)
            {
                CircleLineDivider lineDivider = currentCircle.gameObject.GetComponentRecu<CircleLineDivider>();
                if (lineDivider != null)
                    lineDivider.gameObject.SetActive(false);
            }

            CircleFractionConfigurator configurator = currentCircle.gameObject.GetComponentRecu<CircleFractionConfigurator>();
            if (configurator != null)
            {
                configurator.circleConfig = circleConfig;
                configurator.ConfigureCircle();
            }


            // Each new current circle, including a merged one, is reset to 0 over the config
            // denominator, which is raised to at least 1, so 0 becomes 1.
            currentCircle.SetFraction(0, Mathf.Max(1, currentConfig.CircleDenonminator));
        }
    }
}
