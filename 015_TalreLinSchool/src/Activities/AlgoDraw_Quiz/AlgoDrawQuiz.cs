/*
 * Runs a quiz where the learner moves pencils on a draw board until it matches a target state,
 * with the matching code shown beside it. Configure initializes the config, resets the board to a
 * copy of the target whose pencil paths are empty, pops in the board and code view, and subscribes
 * to pencil moves, validate and reset. Each finished pencil move can mark correctly placed
 * pencils, and validation compares the whole board with the target, leading to RightAnswer after
 * the exit animation or WrongAnswer.
 */
using System;
using System.Collections;
using DG.Tweening;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.AlgoCode.Views;
using TalreLin.School.Core.Tools.DrawBoard;
using TalreLin.School.Stickers.Views.Movable;
using UnityEngine;
using Zenject;
using LocalizationManager = TalreLin.AccountServices.Localization.LegacyLocalizationManager;

namespace TalreLin.School.Activities.AlgoDraw_Quiz
{
    public class AlgoDrawQuiz : ActivityQuizController<AlgoDrawQuizConfig>
    {
        [Inject]
        private ActivityQuizTextBoxView quizTextBox;

        [Inject]
        private FeedbackPlayer animEnd;
        
        [Header("AlgoDraw")]
        [SerializeField]
        private DrawBoard drawBoard;

        [SerializeField]
        private AlgoCodeView codeView;
        
        [SerializeField]
        private bool pencilCompleteFeedbackEnabled;

        [SerializeField]
        private int pencilCompleteFeedbackLimit = int.MaxValue;
        
        [SerializeField]
        private ParticleSystem pencilCompleteParticles;
        
        private DrawBoardState target;
        private DrawBoardState origin;

        public override void Configure(AlgoDrawQuizConfig config)
        {
            base.Configure(config);
            
            // Quiz should be the only one providing the config for AlgoDrawQuiz
            config.Initialize();
            
            quizTextBox.DisplayQuestion(LocalizationManager.Get("School.AlgoDraw.Instruction"), "");

            target = config.TargetDrawBoard;
            // origin starts from target.Clone() with every pencil's points emptied, while target
            // remains the state validation compares against.
            origin = target.Clone();
            
            // Clear pencils for origin
            origin.pencils.ForEach(p => p.points.Clear());
            
            // The pencils are destroyed right after this; SetState(origin) runs again when the
            // code view tween finishes, and the pencils then listed are scaled in from zero.
            drawBoard.SetState(origin);
            
            codeView.SetCode(config.Expression);

            // Destroy all the draw pencils
            foreach (var pencil in drawBoard.Pencils)
                UnityEngine.Object.Destroy(pencil.gameObject);
            
            // Play "pop" animation
            drawBoard.transform.DOKill();
            // DOKill stops any running tween on the transform first so repeated calls do not
            // stack; the pop lasts 0.35 s after a 0.1 s delay.
            drawBoard.transform.DOScale(Vector3.one, 0.35f)
                .SetEase(Ease.OutBack)
                .SetDelay(0.1f);
            
            codeView.transform.DOKill();
            codeView.transform.DOScale(Vector3.one, 0.35f)
                .SetEase(Ease.OutBack)
                .SetDelay(0.1f)
                .OnComplete(() =>
                {
                    drawBoard.SetState(origin);

                    foreach (var pencil in drawBoard.Pencils)
                    {
                        var pencilTransform = pencil.transform;
                        pencilTransform.localScale = Vector3.zero;
                        pencilTransform.DOScale(Vector3.one, 0.25f)
                            .SetEase(Ease.OutBounce);
                    }
                });
            
            // Listen to events
            drawBoard.OnPencilMoveEnd += OnDrawPencilMoveEnd;
            // These handlers are added on every Configure call and are removed only by a correct
            // validation, or for the pencil handler, by reaching the limit.
            quizTextBox.onValidate += OnValidateClicked;
            quizTextBox.onReset += OnResetRequest;
        }

        private void OnDrawPencilMoveEnd(DrawPencil pencil)
        {
            // Without particles or with the feature off, nothing is checked.
            if (!pencilCompleteParticles || !pencilCompleteFeedbackEnabled) return;
            
            // The count restarts on every move and covers all matching pencils, including already
            // disabled ones; the listener is removed only when it equals
            // pencilCompleteFeedbackLimit, which the int.MaxValue default never reaches in
            // practice.
            var pencilCompleteCount = 0;
            
            // Look for pencil that have been correctly placed
            var state = drawBoard.GetState();
            DrawPencil firstMatchingPencil = null;

            foreach (var boardPencil in drawBoard.Pencils)
            {
                // Each pencil's world position maps to board coordinates, and the pencil state
                // found there is tested against the target.
                var coordinates = drawBoard.Board.GetCoordinatesFromPosition(boardPencil.transform.position);
                var boardPencilState = state.GetPencilFromCoordinates(coordinates);

                if (target.ContainsPencil(boardPencilState))
                {
                    pencilCompleteCount++;
                    firstMatchingPencil = firstMatchingPencil ?? boardPencil;
                    
                    // Disabled pencils were handled on an earlier move, so particles and history
                    // clearing happen once per pencil.
                    if (!boardPencil.enabled) continue;

                    // Disable pencil
                    boardPencil.enabled = false;
            
                    // Clear history
                    drawBoard.GetComponent<DrawBoardHistory>().ClearPencilHistory(boardPencil);
                    
                    // Launch particles
                    var movable = boardPencil.GetComponentInChildren<Movable>();
                    UnityEngine.Object.Instantiate(pencilCompleteParticles, movable.transform.position,
                        Quaternion.identity);
                }
            }

            // Clean up listener
            if (pencilCompleteCount == pencilCompleteFeedbackLimit) 
                drawBoard.OnPencilMoveEnd -= OnDrawPencilMoveEnd;
        }

        /// <summary>
        /// Reset rewinds the board through its DrawBoardHistory.
        /// </summary>
        private void OnResetRequest() => drawBoard.GetComponent<DrawBoardHistory>().Rewind();

        private void OnValidateClicked()
        {
            // The whole board state must equal the target, not only some pencils.
            if (drawBoard.GetState().Equals(target))
            {
                drawBoard.OnPencilMoveEnd -= OnDrawPencilMoveEnd;
                quizTextBox.onValidate -= OnValidateClicked;
                quizTextBox.onReset -= OnResetRequest;
                
                // Play animation
                animEnd.Play();
                quizTextBox.GoodAnswer();

                // Play out animation
                drawBoard.transform.DOKill();
                drawBoard.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack);
                
                codeView.transform.DOKill();
                codeView.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack);
                
                // The one-second wait outlasts the 0.35 s exit tweens before RightAnswer is
                // reported.
                StartCoroutine(Delay(1f, RightAnswer));
            }
            else
            {
                WrongAnswer();
                errorNotifier.DisplayError();
                quizTextBox.WrongAnswer();
            }
        }

        private IEnumerator Delay(float delay, Action call)
        {
            yield return new WaitForSeconds(delay);
            
            call();
        }
    }
}
