/*
 * Runs one round of a listening quiz. A number or an equation is said aloud behind a curtain, the
 * child builds the answer by tapping cartons from a deck, and the result is checked, spoken back
 * and reported to the progression controller. ComputeConfig picks the target value, selects either
 * the NumBox pair or the NumBox100 pair, and queues the chain built by ComputeTest. The deck's OK
 * button calls Next, which queues CheckAnswer. Both chains read m_CurrentValue, m_LWordToSay,
 * m_SayEquation and the two selected valuables, so ComputeConfig must run before either chain is
 * built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Tools.Levier;
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using VALROVIA.Core;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using valrovia.Expressions;
using System;
using TalreLin.School.Core.Menus.ErrorFeedback;

namespace TalreLin.School.Activities.SoundBlitz_Quiz
{
    /// <summary>
    /// ComputeConfig reads EquationToSay, LForceValue, ValueMin, ValueMax, DeckLimit, LessThanTen
    /// and OpenModel from these settings.
    /// </summary>
    public class SoundBlitzQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; } = 0;
        public int ValueMax { get; set; } = 100;
        public string EquationToSay { get; set; } = "";
        public int DeckLimit { get; set; } = 5;
        public string LForceValue { get; set; } = "";
        public float TimeDisplay { get; set; } = 1;
        public bool OpenModel { get; set; } = true;
        public bool OpenAnswer { get; set; } = true;
        public bool LessThanTen { get; set; } = false;
    }
    /// <summary>
    /// MOD ENTREE LIBRE TYPE 100
    /// </summary>
    public class SoundEclairGame : ActivityQuizController<SoundBlitzQuizConfig>
    {
        /// <summary>
        /// La valeur a trouver en verification
        /// </summary>
        private ValuableBase m_Valuable_Verif = null;

        /// <summary>
        /// La valeur trpouvé en réponse
        /// </summary>
        private ValuableBase m_Valuable_Answer = null;

        /// <summary>
        /// Le box pour le nombre a trouver
        /// </summary>
        [SerializeField]
        private NumBox m_Box_Verif;

        /// <summary>
        /// Le box pour la question
        /// </summary>
        [SerializeField]
        private NumBox m_Box_Answer = null;

        /// <summary>
        /// Le box pour le nombre a trouver
        /// </summary>
        [SerializeField]
        private NumBox100 m_Centi_Verif;

        /// <summary>
        /// Le box pour la question
        /// </summary>
        [SerializeField]
        private NumBox100 m_Centi_Answer = null;

        /// <summary>
        /// Le levier du Slot 10*10
        /// </summary>
        [SerializeField]
        private Levier m_LvPipe;

        /// <summary>
        /// Le levier pour le box reponse
        /// </summary>
        [SerializeField]
        private Levier m_LvPipeAnswer;

        /// <summary>
        /// Le rideau CardBlitz
        /// </summary>
        [SerializeField]
        private Curtains m_CurtainMgr = null;

        /// <summary>
        /// Le deck de Centinette
        /// </summary>
        [SerializeField]
        private DeckMontessori m_Deck = null;

        /// <summary>
        /// Le CentiSpot
        /// </summary>
        [SerializeField]
        private CentiSpot m_CentiSpot = null;

        /// <summary>
        /// Valeur Courrantes
        /// </summary>
        public int m_CurrentValue;

        /// <summary>
        /// Faut il prononcé une equation
        /// </summary>
        private bool m_SayEquation = false;

        /// <summary>
        /// le/les mot a prononcé dans l'équation
        /// </summary>
        private List<string> m_LWordToSay;

        /// <summary>
        /// Decides whether DisplayInput turns the answer lever on. ComputeConfig sets it to true.
        /// </summary>
        private bool m_OpenAnswer = false;

        /// <summary>
        /// Copied from the config. Together with a target of 10 or less, it selects the single
        /// NumBox pair.
        /// </summary>
        private bool m_LessThanTen = false;

        /// <summary>
        /// Référence a la GameObject de la grenouille gauche
        /// </summary>
        [SerializeField]
        private GameObject m_GPLeft;

        /// <summary>
        /// Référence a la GameObject de la grenouille droite
        /// </summary>
        [SerializeField]
        private GameObject m_GPRight;

        /// <summary>
        /// Référence a la face en mode parle
        /// </summary>
        [SerializeField]
        private GameObject m_FaceTalk;

        /// <summary>
        /// Référence a la face en mode victoire
        /// </summary>
        [SerializeField]
        private GameObject m_FaceHappy;

        /// <summary>
        /// Référence a la face en mode défaite
        /// </summary>
        [SerializeField]
        private GameObject m_FaceLose;

        [SerializeField]
        private Carton m_CartonQuestion;

        [SerializeField]
        private Carton m_CartonAnswer;

        [SerializeField]
        private ObjectWaitNext m_ObjectWaitNext = null;

        /// <summary>
        /// Builds the carton deck once and wires its events before the base start runs, then hides
        /// the faces and both result cartons until a round plays.
        /// </summary>
        protected override void StartInternal()
        {
            // Thirty cartons: 0 to 9, the tens up to 100, and 110 to 200. DeckMontessori lays them
            // out by value, so the argument order does not affect placement.
            m_Deck.GenerateDeck(110,
                120,
                130,
                140,
                150,
                160,
                170,
                180,
                190,
                200,
                10,
                20,
                30,
                40,
                50,
                60,
                70,
                80,
                90,
                100,
                1,
                2,
                3,
                4,
                5,
                6,
                7,
                8,
                9,
                0
                );
            // Every tapped carton both feeds its valuable to the CentiSpot and writes its integer
            // value into m_Box_Answer.
            m_Deck.AddOnClickCarton<ValuableBase>(this.m_CentiSpot.SetVlb);
            m_Deck.AddOnClickCarton<ValuableBase>(x => { m_Box_Answer.SetValue(x.IntValue, -1); });
            // The OK button is the only path to Next, and so to CheckAnswer.
            m_Deck.AddOnValidate(Next);
            m_LvPipe.SetIsOn(true);
            m_CurtainMgr.Init();

            m_Centi_Verif.gameObject.DestroyAll<BoxCollider>();

            base.StartInternal();

            ShowFace(null);
            m_CartonQuestion.gameObject.SetActive(false);
            m_CartonAnswer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creation du jeu
        /// </summary>
        public override void ComputeConfig(SoundBlitzQuizConfig config)
        {
            base.ComputeConfig(config);

            // Drops any actions still queued from a previous round before the new chain is added.
            actionManager.Clear();

            m_LvPipe.SetIsOn(config.OpenModel);
            m_OpenAnswer = true;
            m_LessThanTen = config.LessThanTen;
            m_LvPipe.SetIsOn(true);

            int tValue = 0;
            // If EquationToSay parses as an integer it is simply spoken as a number, so "7" gives
            // a target of 7. Any other text is treated as an equation: its words are kept for
            // speech and its computed result becomes the target.
            if (!string.IsNullOrEmpty(config.EquationToSay))
            {
                if (int.TryParse(config.EquationToSay, out int tVal))
                {
                    m_SayEquation = false;
                    m_CurrentValue = tVal;
                }
                else
                {
                    m_SayEquation = true;
                    m_LWordToSay = SoundEclair_EquationUtil.TransformEquationToWords(config.EquationToSay);
                    m_CurrentValue = SoundEclair_EquationUtil.ComputeEquationResult(config.EquationToSay);
                }
            }
            else
            {
                m_SayEquation = false;

                // The literal text "null", in any letter case, counts as no forced list. Otherwise
                // the list is parsed to integers with the inherited separators, and
                // AppUtils.GetElt returns one element.
                if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue.ToLower() != "null")
                {
                    tValue = AppUtils.GetElt(AppUtils.Split(config.LForceValue, int.Parse, separators), false);
                }
                else
                {
                    // The integer overload of Random.Range excludes its maximum, so the defaults 0
                    // and 100 give a value from 0 to 99.
                    tValue = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
                }
                m_CurrentValue = tValue;
            }

            // A target of 10 or less uses the NumBox pair only when LessThanTen is set. Every
            // other case uses the NumBox100 pair.
            ChooseSglBox(m_CurrentValue <= 10 && m_LessThanTen);
            DisplayInput(false);

            // This overrides the deck limit set inside ChooseSglBox. With the defaults (ValueMax
            // 100, DeckLimit 5) the limit is 100, so cartons 110 to 200 are hidden.
            m_Deck.LimitDeck((config.ValueMax > config.DeckLimit) ? config.ValueMax : config.DeckLimit);

            // Queued last, after the valuables are chosen, because ComputeTest resets and hides
            // m_Valuable_Verif while it is being built.
            actionManager.Add(ComputeTest());
        }

        /// <summary>
        /// Choisie le box en fonction de le val
        /// </summary>
        ///<param name="_b">True si le box des dizaines / False si le box sgl</param>
        public void ChooseSglBox(bool _b)
        {
            // Hides all four boxes, then chooses which pair becomes the answer and verification
            // valuables. Only the chosen answer box is switched back on here; the verification box
            // stays hidden until ComputeTest's final step.
            m_Centi_Verif.HideCompteur(false);
            m_Centi_Answer.gameObject.SetActive(false);
            m_Centi_Verif.gameObject.SetActive(false);

            m_Box_Answer.gameObject.SetActive(false);
            m_Box_Verif.gameObject.SetActive(false);

            Vector3 tPositionAnswerCarton = m_CartonAnswer.transform.position;
            Vector3 tPositionQuestionCarton = m_CartonQuestion.transform.position;

            if (_b)
            {
                m_Valuable_Answer = m_Box_Answer;
                m_Valuable_Verif = m_Box_Verif;

                // Result cartons sit 1.5 units left of the small boxes and 1.5 units right of the
                // hundred grids.
                tPositionAnswerCarton.x = m_Valuable_Answer.transform.position.x - 1.5f;
                tPositionQuestionCarton.x = m_Valuable_Verif.transform.position.x - 1.5f;

                m_Deck.LimitDeck(10);
            }
            else
            {
                m_Valuable_Answer = m_Centi_Answer;
                m_Valuable_Verif = m_Centi_Verif;

                tPositionAnswerCarton.x = m_Valuable_Answer.transform.position.x + 1.5f;
                tPositionQuestionCarton.x = m_Valuable_Verif.transform.position.x + 1.5f;

                m_Deck.LimitDeck(100);
            }

            m_CartonAnswer.transform.position = tPositionAnswerCarton;
            m_CartonQuestion.transform.position = tPositionQuestionCarton;

            m_Valuable_Answer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Detruit un objet au up
        /// </summary>
        public void DestrucOnUup(GameObject _go)
        {
            // Detaches the object from its parent and destroys it when its Touchable, found
            // through GetComponentRecu, reports a touch up.
            _go.tag = "DoNotBounds";
            var tTch = _go.GetComponentRecu<Touchable>();
            _go.transform.parent = null;
            tTch.m_TouchUp += () => { Destroy(_go); };
        }

        /// <summary>
        /// Reset le box de réponse
        /// </summary>
        public void ResetBocAnswer(bool _value)
        {
            // Sets the answer to 0; the argument is not read.
            m_Valuable_Answer.SetValue(0);
        }

        /// <summary>
        /// Construit le test
        /// </summary>
        private ActionBase ComputeTest()
        {
            // The reset of the verification box and the hiding of faces and cartons below happen
            // at once, while the chain is built. The actions themselves close the curtain, reopen
            // it, hide the star bar, play the question, close it again and finally enable input.
            ActionSerie tActionSerie = new ActionSerie();

            //Stop the runing anim
            tActionSerie.AddAction(m_CurtainMgr.Close_LL(0, false, true));

            //On cache l'objet a trouver
            m_Valuable_Verif.SetValue(0);
            // Hidden at value 0 so the answer is not visible while the question plays.
            m_Valuable_Verif.gameObject.SetActive(false);

            ShowFace(null);
            m_CartonQuestion.gameObject.SetActive(false);
            m_CartonAnswer.gameObject.SetActive(false);

            //Play it !
            tActionSerie.AddAction(m_CurtainMgr.Open_LL(true, true));

            //Faire disparaître la StarBar
            tActionSerie.AddAction(ActionStarBarSetVisible(false));

            ActionBase tSoundPlay = PlaySoundAction();
            tActionSerie.AddAction(tSoundPlay);

            // The same sound action instance is also handed to the curtain manager as its replay
            // action.
            m_CurtainMgr.onReplayAction = tSoundPlay;

            //En sortie du rearage on affiche
            tActionSerie.AddAction(m_CurtainMgr.Close_LL(0, true, true));

            //A la fin on autorise le joueur a entré une valeur
            ActionDelegate tActionComplete = new ActionDelegate();
            // Runs only after the closing curtain action, so the deck and answer box appear once
            // the question has been heard. The verification box is shown again at value 0.
            tActionComplete.StartActionEvent += () =>
            {
                DisplayInput(true);

                //On repasse l'affichage a on
                m_Valuable_Verif.gameObject.SetActive(true);
            };
            tActionSerie.AddAction(tActionComplete);

            return tActionSerie;
        }

        private ActionBase PlaySoundAction()
        {
            if (m_SayEquation)
            {
                // No callback is passed, so the verification box is not updated while the equation
                // is first spoken.
                return new SoundEclair_ActionSayEquation(this, m_LWordToSay, null, NbrSoundMgr.Option.BASE, m_FaceTalk);
            }
            else
            {
                return new SoundEclair_ActionSayNumber(this, m_CurrentValue, NbrSoundMgr.Option.BASE, m_FaceTalk);
            }
        }

        /// <summary>
        /// Built when OK is pressed. The child's answer is read from m_Valuable_Answer at build
        /// time, so the cartons, the spoken answer and the win test all use that value. The actions
        /// hide the deck, open the curtain, restore the star bar, replay the question, reveal the
        /// correct value and the child's answer, then report the step.
        /// </summary>
        private ActionBase CheckAnswer()
        {
            ActionSerie tActionSerie = new ActionSerie();

            ActionDelegate tHideInput = new ActionDelegate();
            tHideInput.StartActionEvent += () => { m_Deck.gameObject.SetActive(false); };

            tActionSerie.AddAction(tHideInput);

            tActionSerie.AddAction(m_CurtainMgr.Open_LL(false, true));

            //Faire réaparaître la StarBar
            tActionSerie.AddAction(ActionStarBarSetVisible(true));

            tActionSerie.AddAction(new ActionWait(0.5f));

            ActionDelegate tActionDisplayValue = new ActionDelegate();
            tActionDisplayValue.StartActionEvent += () =>
            {
            };
            tActionSerie.AddAction(tActionDisplayValue);

            tActionSerie.AddAction(new ActionWait(0.5f));

            // Carton values are set now; the delegates below only make the cartons visible later.
            m_CartonQuestion.SetValue(m_CurrentValue);
            m_CartonAnswer.SetValue(m_Valuable_Answer.IntValue);

            ActionDelegate tActionDisplayCartons = new ActionDelegate();
            ActionDelegate tActionDisplayCartons2 = new ActionDelegate();

            tActionDisplayCartons.StartActionEvent += () =>
            {
                m_CartonQuestion.gameObject.SetActive(true);
            };

            tActionDisplayCartons2.StartActionEvent += () =>
            {
                m_CartonAnswer.gameObject.SetActive(true);
            };

            //On val visualiser la valeur a lire
            if (m_SayEquation)
            {
                // Appends "EQUAL" and the result to the shared word list, so the replay finishes
                // with the answer. For example, a target of 12 adds "EQUAL" and "12".
                m_LWordToSay.Add("EQUAL");
                m_LWordToSay.Add(m_CurrentValue.ToString());

                // SetVerificationValue is the callback here, so the verification box follows the
                // sentence as it plays, and the question carton appears only afterwards.
                tActionSerie.AddAction(new SoundEclair_ActionSayEquation(this, m_LWordToSay, SetVerificationValue, NbrSoundMgr.Option.BASE, m_FaceTalk));
                tActionSerie.AddAction(tActionDisplayCartons);
            }
            else
            {
                // For a plain number, the question carton appears before the number is spoken.
                tActionSerie.AddAction(tActionDisplayCartons);
                tActionSerie.AddAction(new SoundEclair_ActionSayNumber(this, m_CurrentValue, NbrSoundMgr.Option.BASE, m_FaceTalk));

            }
            // Sets the verification box to the final value after either spoken path, including the
            // equation path where the callback skips the word after "EQUAL".
            tActionSerie.AddAction(() =>
            {
                m_Valuable_Verif.SetValue(m_CurrentValue);
            });
            tActionSerie.AddAction(new ActionWait(0.5f));
            tActionSerie.AddAction(tActionDisplayCartons2);

            NbrSoundMgr.Option tOption = NbrSoundMgr.Option.BASE;

            if (m_CurrentValue == m_Valuable_Answer.IntValue)
            {
                tOption = NbrSoundMgr.Option.WIN;
            }

            // The child's own answer is spoken last, with the WIN option only when it equals the
            // target.
            tActionSerie.AddAction(new SoundEclair_ActionSayNumber(this, m_Valuable_Answer.IntValue, tOption, m_FaceTalk));

            if (m_CurrentValue == m_Valuable_Answer.IntValue)
            {
                ActionDelegate tValidate = new ActionDelegate();
                // A step of 1 is recorded when the answer is correct.
                tValidate.StartActionEvent += () => { m_NextStep = 1; };

                tActionSerie.AddAction(tValidate);

                tActionSerie.AddAction(WinAnim());
            }
            else
            {
                //Ouille
                ActionDelegate tActErrLevel = new ActionDelegate();
                tActErrLevel.StartActionEvent += () =>
                {
                    TrackError();

                    ShowFace(m_FaceLose);
                    ErrorNotifier.Notify();
                    // On a wrong answer the step comes from the current config's Back value, and
                    // the lose face stays shown while the wait-next object's action runs.
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                tActionSerie.AddAction(tActErrLevel);

                tActionSerie.AddAction(m_ObjectWaitNext.CreateActionWaitNext(1));
            }

            ActionDelegate tValidateFct = new ActionDelegate();
            // Runs after a one-second wait. A step of zero or less is tracked as an error, then
            // the step is passed to the progression controller.
            tValidateFct.StartActionEvent += () =>
            {
                if (m_NextStep <= 0)
                {
                    TrackError();
                }

                progressionController.AddStep(m_NextStep);
            };

            tActionSerie.AddAction(new ActionWait(1));
            tActionSerie.AddAction(tValidateFct);

            return tActionSerie;
        }

        /// <summary>
        /// Shows or hides the deck and the answer box together. The lever is only switched on when
        /// showing, and the answer is reset to 0 in both cases.
        /// </summary>
        private void DisplayInput(bool _value)
        {
            m_Deck.gameObject.SetActive(_value);
            m_Valuable_Answer.gameObject.SetActive(_value);
            if (_value)
            {
                m_LvPipeAnswer.SetIsOn(m_OpenAnswer);
            }
            m_Valuable_Answer.SetValue(0);
        }

        /// <summary>
        /// Queues the check behind any action still running in the action manager.
        /// </summary>
        public void Next()
        {
            actionManager.Add(CheckAnswer());
        }

        /// <summary>
        /// Animation des Success
        /// </summary>
        public ActionBase WinAnim()
        {
            // Plays the "yeah" sound, then scales both frogs up from 0 toward 3 with a BackOut
            // ease, and finally shrinks them back to 0.
            ActionSerie tActionSerie = new ActionSerie();
            ActionDelegate tDeleg = new ActionDelegate();
            tDeleg.StartActionEvent += () =>
            {
                SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f, false);
            };

            ActionInterpolate ActInt = new ActionInterpolate(Ease.BackOut, 0f, 3, 1.0f, null);
            ActInt.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt.GetValue();
            };

            ActionInterpolate ActInt2 = new ActionInterpolate(Ease.QuadOut, 3, 0f, 0.3f, null);
            ActInt2.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt2.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt2.GetValue();
            };

            tActionSerie.AddAction(tDeleg);
            tActionSerie.AddAction(ActInt);
            tActionSerie.AddAction(ActInt2);

            return tActionSerie;
        }

        /// <summary>
        /// Montre la face voulu
        /// </summary>
        public void ShowFace(GameObject _GO)
        {
            // Exactly one of the three faces can be on after this call; passing null turns all of
            // them off.
            m_FaceTalk.SetActive(false);
            m_FaceHappy.SetActive(false);
            m_FaceLose.SetActive(false);

            if (_GO != null)
            {
                _GO.SetActive(true);
            }
        }

        /// <summary>
        /// Receives a word index from the equation playback. The index right after "EQUAL" is
        /// ignored. For even indexes, the words up to index+1 are turned back into an equation and
        /// its result is shown in the verification box. With the words w0 op w2 EQUAL r, index 2
        /// shows the result of the first three words, and index 4 returns early because word 3 is
        /// "EQUAL".
        /// </summary>
        private void SetVerificationValue(int whichWord)
        {
            if (whichWord > 1 && m_LWordToSay[whichWord - 1] == "EQUAL") return;
            if (whichWord % 2 == 0)
            {
                int tRes = SoundEclair_EquationUtil.ComputeEquationResult(SoundEclair_EquationUtil.TransformWordsToEquation(m_LWordToSay, whichWord + 1));
                m_Valuable_Verif.SetValue(tRes);
            }
        }
    }
}
