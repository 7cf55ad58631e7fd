/*
 * Runs one round of a money quiz. A random or forced amount is shown as notes and coins on the
 * left between curtain moves, then the player builds that amount from a card deck into a counter.
 * ComputeConfig picks the amount and queues ComputeTest on the inherited action manager.
 * Validating the deck calls Next, which splits the counter's cards, lays out the built amount on
 * the right, compares it with the target and moves progression forward on success or back on
 * failure. StartInternal must run first, since it wires the deck callbacks and sizes both layout
 * colliders.
 */
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using VALROVIA.Glocalization;

namespace TalreLin.School.Activities.MoneyBlitz_Quiz
{
    public class MoneyEclairGame : Core.Activities.Quiz.ActivityQuizController<MoneyBlitzQuizConfig>
    {
        [SerializeField]
        private ValuableCoins m_MoneyPrefab;
        [SerializeField]
        private CardBlitz_Quiz.Curtains m_CtnMgr;
        [SerializeField]
        private Square100Blitz_Quiz.Scripts.DeckMontessori m_Deck;

        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private RendererAnchor m_RootBN;
        [SerializeField]
        private RendererAnchor m_RootCoins;
        [SerializeField]
        private CardBlitz_Quiz.DicePacker m_DPckBankNotes;
        [SerializeField]
        private CardBlitz_Quiz.DicePacker m_DPckCoins;
        [SerializeField]
        private BoxCollider m_BxColLeft;
        [SerializeField]
        private BoxCollider m_BxColRight;
        [SerializeField]
        private CartonCompteur m_CtCpt;
        [SerializeField]
        private CompteurCartonSpot m_CtCptSpot;
        /// <summary>
        /// Upper bound on the scale factor ComputePieces_LL applies, so a small amount is not
        /// enlarged past this size.
        /// </summary>
        [SerializeField]
        private float m_MaxCoinScaling = 3f;
        [SerializeField]
        private TalreLin.School.Core.Menus.SuccessfulFeedback.FeedbackPlayer m_AnimEnd;
        [Inject]
        private LocaleManager m_LocaleMgr;
        [Inject]
        private ValueableBk m_VlbBk;
        /// <summary>
        /// Target amount for the round, set by ComputeConfig and compared with the counter in
        /// CheckAnswer.
        /// </summary>
        private int m_CurrentValue;
        private bool m_UseOnlyOneAndTen = true;
        /// <summary>
        /// Copied from config.TimeDisplay and passed to the curtain close action in ComputeTest.
        /// </summary>
        private float m_TimeDsp = 1f;

        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();
            // Clicking a card passes its valuable to the counter spot, validating runs Next, and
            // cancelling sets the counter back to zero.
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);

            var l = m_LocaleMgr.CurrentLocaleUI;
            // For the two Norwegian locale codes, the money prefab is replaced by a coin set taken
            // from the valuable bank by key.
            if (l == "nn-NO" || l == "nb-NO")
                m_MoneyPrefab = (ValuableCoins)m_VlbBk.GetVlb("CoinsNW3");

            // Both colliders get the same size, derived from the camera view. Example:
            // orthographic size 5 and aspect 16/9 give a width of 5*1.78*0.8 ≈ 7.1 and a height of
            // 5*2*0.7 = 7.
            Vector3 m_Size = Vector3.one;
            m_Size.x = Camera.main.orthographicSize * Camera.main.aspect * 0.8f;
            m_Size.y = Camera.main.orthographicSize * 2.0f * 0.7f;
            m_Size.z = 1f;
            m_BxColLeft.size = m_Size;
            m_BxColRight.size = m_Size;
            m_CtnMgr.Init();

            base.StartInternal();
        }

        public override void ComputeConfig(MoneyBlitzQuizConfig config)
        {
            base.ComputeConfig(config);

            // Drops any actions still queued from an earlier round before the new opening sequence
            // is queued at the end.
            actionManager.Clear();

            m_Deck.gameObject.SetActive(false);
            // The deck is limited to the larger of DeckLimit and ValueMax; with the defaults, -1
            // and 59, the limit is 59.
            int m_Limit = config.DeckLimit > config.ValueMax ? config.DeckLimit : config.ValueMax;
            m_Deck.LimitDeck(m_Limit);

            m_CtCpt.SetValue(0);
            m_CtCpt.gameObject.SetActive(false);
            // Clears the right-hand answer pieces left over from the last round.
            m_RootBNAnsw.gameObject.ClearAllChild();
            m_RootCoinsAnsw.gameObject.ClearAllChild();

            int l_Value = 0;
            // A non-empty LForceValue other than "NULL" is split into integers and one of them is
            // taken. Otherwise the amount is drawn with the integer Random.Range, which excludes
            // its upper bound, so the defaults 12 and 59 give 12 to 58.
            if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue != "NULL")
            {
                List<int> l_L = config.LForceValue.Split<int>(int.Parse, separators);
                l_Value = l_L.GetElt(false);
            }
            else
                l_Value = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
            m_CurrentValue = l_Value;

            m_TimeDsp = config.TimeDisplay;
            m_UseOnlyOneAndTen = config.UseOnlyOneAndTen;
            // Queued only after the amount, display time and piece mode it reads have been set.
            actionManager.Add(ComputeTest());
        }


        /// <summary>
        /// Builds the pieces for an amount under _root, then fits them into the collider's area by
        /// position and scale.
        /// </summary>
        private void ComputePieces_LL(int _Value, GameObject _root, RendererAnchor _rootBN, RendererAnchor _rootCoins, BoxCollider _col)
        {
            _root.transform.localScale = Vector3.one;
            _rootBN.gameObject.ClearAllChild();
            _rootCoins.gameObject.ClearAllChild();

            // Uses either one note per ten and one coin per unit, or the coin set's own breakdown
            // of the amount.
            if (m_UseOnlyOneAndTen)
                ComputePiecesUsingOneAndTenOnly(_Value, _rootBN, _rootCoins);
            else
                ComputePiecesOptimalChange(_Value, _rootBN, _rootCoins);
            _rootBN.Compute();
            _rootCoins.Compute();

            // The root is first placed at the collider's left edge, and the rendered bounds are
            // measured from there.
            Bounds l = _col.gameObject.BoundsCollider();
            Vector3 m_CenterL = l.center;
            m_CenterL.x -= l.extents.x;
            _root.transform.localPosition = m_CenterL;


            // The scale fits the larger overflow. A render of 2 by 1 in an 8 by 6 collider gives
            // ratios 0.25 and 0.17, a factor of 4, capped to 3 by default. A render of 16 by 3
            // gives ratios 2 and 0.5, a factor of 0.5.
            Bounds l2 = _root.BoundsRender();
            float s_x = l2.size.x / _col.size.x;
            float s_y = l2.size.y / _col.size.y;
            float m_Scaling = 1f / Mathf.Max(s_x, s_y);
            m_Scaling = Mathf.Min(m_Scaling, m_MaxCoinScaling);
            _root.transform.localScale = Vector3.one * m_Scaling;

            // After scaling, the root is shifted so the rendered center lies on the collider's
            // center.
            Bounds l3 = _root.BoundsRender();
            Vector3 m_DeltaCenter = l3.center - l.center;
            _root.transform.localPosition -= m_DeltaCenter;

        }

        /// <summary>
        /// One ValuableCoins is set to the whole amount. If it holds more than one item, it is
        /// split into separate objects and the combined one is destroyed. Each part worth 10 or
        /// more goes under the notes root and the rest under the coins root, and each packer
        /// arranges its list.
        /// </summary>
        private void ComputePiecesOptimalChange(int _Value, RendererAnchor _rootBN, RendererAnchor _rootCoins)
        {
            List<GameObject> m_ListBn = new List<GameObject>();
            List<GameObject> m_ListCoins = new List<GameObject>();
            ValuableCoins m_arrangedValuableCoins = instantiator.InstantiatePrefabForComponent<ValuableCoins>(m_MoneyPrefab);
            m_arrangedValuableCoins.SetValue(_Value, 1000);

            List<ValuableCoins> m_CoinsGroup = new List<ValuableCoins>();
            if (m_arrangedValuableCoins.LCoins.Count == 1)
                m_CoinsGroup.Add(m_arrangedValuableCoins);
            else
            {
                m_CoinsGroup = m_arrangedValuableCoins.Split();
                Destroy(m_arrangedValuableCoins.gameObject);
            }

            foreach (ValuableCoins l_VlbBase in m_CoinsGroup)
            {
                if (l_VlbBase.Value >= 10f)
                {
                    m_ListBn.Add((l_VlbBase).gameObject);
                    l_VlbBase.gameObject.transform.SetParent(_rootBN.transform);
                }
                else
                {
                    m_ListCoins.Add((l_VlbBase).gameObject);
                    l_VlbBase.gameObject.transform.SetParent(_rootCoins.transform);
                }
            }

            m_DPckBankNotes.Compute(m_ListBn);
            m_DPckCoins.Compute(m_ListCoins);
        }
        private void ComputePiecesUsingOneAndTenOnly(int _Value, RendererAnchor _rootBN, RendererAnchor _rootCoins)
        {
            List<GameObject> m_ListBn = new List<GameObject>();
            List<GameObject> m_ListCoins = new List<GameObject>();
            // Example: 47 gives four pieces of value 10 under the notes root and seven pieces of
            // value 1 under the coins root.
            int bnCount = Mathf.FloorToInt((_Value) / 10f);
            int coinsCount = _Value % 10;
            for (int i = 0; i < bnCount; i++)
            {
                var l_tmp = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_MoneyPrefab);
                l_tmp.SetValue(10, 1000);

                m_ListBn.Add((l_tmp).gameObject);
                l_tmp.gameObject.transform.SetParent(_rootBN.transform);
            }
            for (int i = 0; i < coinsCount; i++)
            {
                var l_tmp = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_MoneyPrefab);
                l_tmp.SetValue(1, 1000);

                m_ListCoins.Add((l_tmp).gameObject);
                l_tmp.gameObject.transform.SetParent(_rootCoins.transform);
            }


            m_DPckBankNotes.Compute(m_ListBn);
            m_DPckCoins.Compute(m_ListCoins);
        }

        /// <summary>
        /// The pieces are built inside a delegate, so they appear only after the first curtain
        /// close. The deck and counter are shown only after the final close, so the player answers
        /// once the amount is covered.
        /// </summary>
        private ActionBase ComputeTest()
        {
            ActionSerie l = new ActionSerie();
            l.AddAction(m_CtnMgr.Close_LL(0, false));

            ActionDelegate l_Act = new ActionDelegate();
            l_Act.StartActionEvent += () =>
            {
                ComputePieces_LL(m_CurrentValue, m_Root, m_RootBN, m_RootCoins, m_BxColLeft);
            };
            l.AddAction(l_Act);

            l.AddAction(m_CtnMgr.Open_LL());
            l.AddAction(ActionStarBarSetVisible(false));
            l.AddAction(m_CtnMgr.Close_LL(m_TimeDsp));



            ActionDelegate l3 = new ActionDelegate();
            l3.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(true);
                m_CtCpt.gameObject.SetActive(true);
            };
            l.AddAction(l3);

            return l;
        }

        /// <summary>
        /// A two-second pause separates the right-hand layout from the verdict.
        /// </summary>
        public void Next()
        {
            ActionSerie l = new ActionSerie();
            l.AddAction(AnswerTransformation());
            l.AddAction(new ActionWait(2f));
            l.AddAction(CheckAnswer());
            actionManager.Add(l);
        }
        /// <summary>
        /// The counter's cards are split and the counter is hidden as soon as this method runs,
        /// while hiding the deck waits for the first action.
        /// </summary>
        private ActionBase AnswerTransformation()
        {
            ActionSerie l = new ActionSerie();

            List<VlbCartonEclair> m_NewVlb = new List<VlbCartonEclair>();
            GameObject Root = m_CtCpt.SplitCarton(ref m_NewVlb);
            m_CtCpt.gameObject.SetActive(false);

            ActionDelegate l1 = new ActionDelegate();
            l1.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(false);
            };
            l.AddAction(l1);
            l.AddAction(m_CtnMgr.Open_LL(false));
            l.AddAction(ActionStarBarSetVisible(true));
            l.AddAction(new ActionWait(0.5f));

            // With two cards, they move 1 unit up and down. With three, the outer ones move 2.5
            // units and the middle one stays. All moves run in parallel over half a second.
            if (m_NewVlb.Count > 1)
            {
                List<Vector3> l_Pos = new List<Vector3>();
                float m_MaxDelta = 1f;
                if (m_NewVlb.Count == 2)
                {
                    l_Pos.Add(m_NewVlb[0].transform.localPosition + new Vector3(0, m_MaxDelta, 0));
                    l_Pos.Add(m_NewVlb[1].transform.localPosition + new Vector3(0, -m_MaxDelta, 0));
                }
                else if (m_NewVlb.Count == 3)
                {
                    m_MaxDelta = 2.5f;
                    l_Pos.Add(m_NewVlb[0].transform.localPosition + new Vector3(0, m_MaxDelta, 0));
                    l_Pos.Add(m_NewVlb[1].transform.localPosition);
                    l_Pos.Add(m_NewVlb[2].transform.localPosition + new Vector3(0, -m_MaxDelta, 0));
                }


                ActionParallel l2 = new ActionParallel();
                for (int i = 0; i < m_NewVlb.Count; i++)
                {
                    GameObject l_Go = m_NewVlb[i].gameObject;
                    Vector3 l_Target = l_Pos[i];
                    ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, l_Go.transform.localPosition, l_Target, 0.5f);
                    ActInt.m_UpdateValue += () =>
                    {
                        l_Go.transform.localPosition = ActInt.GetValue();
                    };
                    l2.AddAction(ActInt);
                }
                l.AddAction(l2);

            }

            ActionDelegate l_Act3 = new ActionDelegate();
            l_Act3.StartActionEvent += () =>
            {
                // The split cards are removed and replaced by notes and coins for the counter's
                // amount, laid out in the right collider.
                Destroy(Root);
                ComputePieces_LL(m_CtCpt.CurrentValue, m_RootAnsw, m_RootBNAnsw, m_RootCoinsAnsw, m_BxColRight);
            };

            l.AddAction(new ActionWait(1f));
            l.AddAction(l_Act3);

            return l;
        }

        /// <summary>
        /// The comparison runs when Next builds the sequence, using the counter value at that
        /// moment, not when the actions play.
        /// </summary>
        private ActionBase CheckAnswer()
        {
            var l = new ActionSerie();

            if (m_CurrentValue == m_CtCpt.CurrentValue)
            {
                ActionDelegate l_Good = new ActionDelegate();
                // On success the next step is 1, and the sequence waits until the end feedback
                // reports finished.
                l_Good.StartActionEvent += () => { m_NextStep = 1; };
                l.AddAction(l_Good);

                ActionDelegate l_Quit = new ActionDelegate();
                l_Quit.StartActionEvent += () =>
                {
                    m_AnimEnd.Play();
                };
                l_Quit.DoActionEvent += () =>
                {
                    return !m_AnimEnd.HasFinished();
                };

                l.AddAction(l_Quit);
            }
            else
            {
                ActionDelegate l_Bad = new ActionDelegate();
                l_Bad.StartActionEvent += () =>
                {
                    TrackError();
                    TalreLin.School.Core.Menus.ErrorFeedback.ErrorNotifier.Notify();
                    // On failure the error is recorded, error feedback is shown, and the back step
                    // is taken from the current progression config; the sequence then waits on the
                    // wait-next object.
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                l.AddAction(l_Bad);
                l.AddAction(m_WaitNext.CreateActionWaitNext());
            }
            ActionDelegate l2 = new ActionDelegate();
            l2.StartActionEvent += () =>
            {
                // Both branches reach this after a one-second pause, which hands the chosen step
                // to the progression controller.
                progressionController.AddStep(m_NextStep, true);
            };

            l.AddAction(new ActionWait(1f));
            l.AddAction(l2);




            return l;
        }

        public void ResetCompteur()
        {
            m_CtCpt.SetValue(0);
        }

        [SerializeField]
        private GameObject m_RootAnsw;
        [SerializeField]
        private RendererAnchor m_RootBNAnsw;
        [SerializeField]
        private RendererAnchor m_RootCoinsAnsw;
        [SerializeField]
        private global::TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext;
    }

    /// <summary>
    /// Round settings with constructor defaults: amounts from 12 upward, no forced values, a
    /// DeckLimit of -1 so that ValueMax sets the deck limit, and pieces of tens and ones only.
    /// </summary>
    public class MoneyBlitzQuizConfig : Core.Activities.ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public string LForceValue { get; set; }
        public float TimeDisplay { get; set; }
        public int DeckLimit { get; set; }
        public bool UseOnlyOneAndTen { get; set; }

        public MoneyBlitzQuizConfig()
        {
            LForceValue = "";
            ValueMin = 12;
            ValueMax = 59;
            TimeDisplay = 1;
            DeckLimit = -1;
            UseOnlyOneAndTen = true;
        }
    }
}
