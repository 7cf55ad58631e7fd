/*
 * Shows an equation model with one answer slot and a deck of number cards, and advances when the
 * card put in the slot is judged right. StartInternal sizes the three packing colliders from the
 * camera, and ComputeConfig builds the model, optionally writes its text, wires the slot's right
 * and wrong events and deals the deck. A card tap instantiates a copy of the card's valuable and
 * hands it to the slot, which raises OnRight or OnWrong. A right answer plays the end feedback and
 * steps forward, and a wrong one runs ComputeConfig again on the same config.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core;

using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;

using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Tools.Model;

using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;

using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.EquationBond_Quiz
{
    public class EquationBond_Quiz : ActivityQuizController<EquationBondQuizConfig>
    {
        [SerializeField]
        private ModelCreator m_ModelCreator;

        [SerializeField]
        private BoxCollider m_BxColH;
        [SerializeField]
        private BoxCollider m_BxColV;

        [SerializeField]
        private BoxCollider m_BxPack;

        [SerializeField]
        private CardDeck m_CdK;

        [SerializeField]
        private FeedbackPlayer m_AnimEnd;

        /// <summary>
        /// Placeholder that ComputeConfig overwrites with config.Eqt before it is used.
        /// </summary>
        private string m_Eqt = "3+4+5-6-2=?";
        private bool m_Vertical = true;
        private bool m_InvertSubtraction;

        public ModelBase m_CurrentModel;
        public SlotPointi m_CurrentSlot;

        [SerializeField]
        private TextMesh m_SzEqtV;
        [SerializeField]
        private TextMesh m_SzEqtH;

        private int m_Answer;

        protected override void StartInternal()
        {
            Camera cam = Camera.main;
            // Horizontal area is 1.2 × orthographicSize × aspect wide and the vertical one 1.2 ×
            // orthographicSize tall; with size 5 and aspect 1.6 that is 9.6 and 6 units.
            m_BxColH.size = new Vector3(cam.orthographicSize * 1.2f * cam.aspect, 5, 1);
            m_BxColV.size = new Vector3(5, cam.orthographicSize * 1.2f, 1);

            Vector3 sz = m_BxPack.size;
            // Card area spans 80% of the visible width: 5 × 2 × 1.6 × 0.8 = 12.8 units for the
            // same camera.
            sz.x = Camera.main.orthographicSize * 2 * Camera.main.aspect * 0.8f;
            m_BxPack.size = sz;

            base.StartInternal();
        }

        public override void ComputeConfig(EquationBondQuizConfig config)
        {
            base.ComputeConfig(config);

            m_SzEqtV.text = "";
            m_SzEqtH.text = "";

            actionManager.Clear();

            // Removes the previous model so a retry starts with a single model.
            m_ModelCreator.Reset();

            m_CurrentModel = null;
            m_CurrentSlot = null;

            m_Eqt = config.Eqt;
            m_Vertical = config.Vertical;
            m_InvertSubtraction = config.InvertSubtraction;

            m_CurrentModel = m_ModelCreator.CreateModel(m_Eqt, m_Vertical, m_InvertSubtraction);

            if (config.ShowEqt)
            {
                if (m_Vertical)
                {
                    // Displays the model's string conversion, not the raw config text; only the
                    // box matching the orientation is filled and the other stays empty.
                    m_SzEqtV.text = "" + m_CurrentModel;
                }
                else
                {
                    m_SzEqtH.text = "" + m_CurrentModel;
                }
            }

            // Takes the first slot found under the model; its right and wrong events drive the
            // rest of the round.
            m_CurrentSlot = m_CurrentModel.gameObject.GetComponentRecu<SlotPointi>();
            m_CurrentSlot.m_OnRightAnswer += OnRight;
            m_CurrentSlot.m_OnWrongAnswer += OnWrong;

            //Pack it
            Packer pack = null;
            // Orientation picks the tall collider for vertical models and the wide one for
            // horizontal ones.
            if (m_Vertical)
            {
                pack = new Packer(m_BxColV);
            }
            else
            {
                pack = new Packer(m_BxColH);
            }
            pack.m_FitScale = true;
            pack.m_AllowFill = true;
            pack.m_AllowReduce = true;
            pack.Pack_LL(m_CurrentModel.gameObject);

            ComputeInput(config);
        }

        private void ComputeInput(EquationBondQuizConfig _conf)
        {
            //Deck
            m_CdK.m_LRep = AppUtils.SplitText(_conf.Rep, separators);
            List<int> lDeck = AppUtils.CreateIntList(_conf.DeckMin, _conf.DeckMax, 1);

            // Root scale is reset to one before recomputing, so packing starts from an unscaled
            // root each round.
            m_CdK.m_Root.transform.localScale = Vector3.one;
            m_CdK.Compute(lDeck);
            m_CdK.AddTouchMethod((CardVlb _cd) => CardClicked(_cd));

            Packer p = new Packer(m_BxPack);
            p.Pack_LL(m_CdK.m_Root);
        }

        /// <summary>
        /// The slot receives a new instance of the card's valuable with the card's value, plus the
        /// subtraction flag, and decides right or wrong itself.
        /// </summary>
        private void CardClicked(CardVlb _cd)
        {
            ValuableBase vlbN = instantiator.InstantiatePrefabForComponent<ValuableBase>(_cd.GetVlb());
            vlbN.SetValue(_cd.IntValue, 1000);

            m_CurrentSlot.SetAnswer(vlbN, m_InvertSubtraction);
        }

        private void OnRight()
        {
            int value = m_CurrentSlot.IntValue;
            // Fills in any ? in the shown equation with the slot's value; an empty text stays
            // empty.
            m_SzEqtH.text = m_SzEqtH.text.Replace("?", "" + value);
            m_SzEqtV.text = m_SzEqtV.text.Replace("?", "" + value);
            actionManager.Add(ActRight());
        }
        private void OnWrong()
        {
            actionManager.Add(ActWrong());
        }

        private ActionBase ActRight()
        {
            ActionSerie actS = new ActionSerie();

            ActionDelegate actStart = new ActionDelegate();
            actStart.StartActionEvent += () => 
            {
                m_CdK.Clear();
                m_AnimEnd.Play();
            };
            // Keeps the series on this step until the end feedback stops playing.
            actStart.DoActionEvent += () =>
            {
                return m_AnimEnd.IsPlaying();
            };

            ActionDelegate actEnd = new ActionDelegate();
            actEnd.StartActionEvent += () => 
            {
                progressionController.AddStep(1, true);
            };

            actS.AddAction(actStart);
            actS.AddAction(new ActionWait(0.5f));
            actS.AddAction(actEnd);

            return actS;
        }

        private ActionBase ActWrong()
        {
            ActionSerie actS = new ActionSerie();

            ActionDelegate actStart = new ActionDelegate();
            actStart.StartActionEvent += () =>
            {
                ErrorNotifier.Notify();
                m_CdK.Clear();
                WrongAnswer();
            };

            ActionDelegate actEnd = new ActionDelegate();
            actEnd.StartActionEvent += () =>
            {
                // Rebuilds the same round from scratch, which resets the model, resubscribes the
                // new slot and redeals the cards.
                ComputeConfig(progressionController.CurrentConfig);
            };

            actS.AddAction(actStart);
            actS.AddAction(new ActionWait(1.0f));
            actS.AddAction(actEnd);

            return actS;
        }
    }

    public class EquationBondQuizConfig : ActivityQuizConfig
    {
        public string Eqt{get;set;}
        public bool Vertical{get;set;}
        public bool ShowEqt{get;set;}

        public string Rep{get;set;}
        public int DeckMin{get;set;}
        public int DeckMax{get;set;}

        public bool InvertSubtraction{get;set;}

        /// <summary>
        /// Defaults describe a vertical 3+2-1=? round with hidden text and a NumsSquare deck
        /// bounded by 1 and 10.
        /// </summary>
        public EquationBondQuizConfig()
        {
            Eqt = "3+2-1=?";
            Vertical = true;
            ShowEqt = false;

            Rep = "NumsSquare";
            DeckMin = 1;
            DeckMax = 10;
            InvertSubtraction = false;
        }
    }
}
