/*
 * Runs one calligraphy quiz level. It builds the card, layout, decoration and deck managers once.
 * For each config it clears the previous level, derives an InfoLevel, lays out and decorates the
 * screen, then queues a deck build followed by a reset. When the deck reports that its cards are
 * all finished, a serie waits, clears the level, plays the firework with its sound, then moves on
 * by setting m_NextStep and calling RightAnswer. Level work goes through actionManager, so these
 * steps run one after another rather than at once.
 */
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using Zenject;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class CaliGameMgr : TalreLin.School.Core.Activities.Quiz.ActivityQuizController<CalligraphyQuizConfig>
    {
        [SerializeField] GameObject m_PrefabDraw;
        [SerializeField] GameObject m_FireWork;

        [SerializeField] RectTransform m_DeckContainer;
        [SerializeField] RectTransform m_DecoContainer;
        [SerializeField] GameObject m_PrefabValuableContainer;
        [SerializeField] Color m_BgCardColor;
        /// <summary>
        /// Number of tries handed to each recognition card built by CardMgr.
        /// </summary>
        [SerializeField] int m_NbTry;
        [SerializeField] Sprite m_CardBG;
        [SerializeField] Sprite m_CardBGWrong;
        [SerializeField] Sprite m_CollectionBG;

        private CardMgr m_CardMgr;
        private DeckMgr m_DeckMgr;
        private LayoutMgr m_LayoutMgr;
        private DecorumManager mDecorumManager;

        [Inject] IColorBundle colorBundle;
        [Inject] ValueableBk valuableBank;

        #region GAME_MGR

        /// <summary>
        /// Managers are built in dependency order: DecorumManager needs the LayoutMgr, and DeckMgr
        /// needs all three. The deck end event is wired before the base start runs.
        /// </summary>
        protected override void StartInternal()
        {
            m_CardMgr = new CardMgr(m_PrefabDraw, m_BgCardColor, m_CardBG, m_CardBGWrong, m_NbTry, instantiator);
            m_LayoutMgr = new LayoutMgr();
            mDecorumManager = new DecorumManager(m_DecoContainer, m_LayoutMgr, m_CollectionBG, colorBundle, valuableBank, instantiator, m_PrefabValuableContainer);
            m_DeckMgr = new DeckMgr(m_CardMgr, m_LayoutMgr, mDecorumManager);
            m_DeckMgr.EndDrawDeckEvent += LevelCompletedConditional;
            base.StartInternal();
        }

        public override void ComputeConfig(CalligraphyQuizConfig config)
        {
            // Clearing first destroys the previous level's cards and decorations, since
            // ProvideNewDeck only appends to the deck list.
            m_DeckMgr.Clear();
            mDecorumManager.Clear();
            m_LayoutMgr.Clear();

            InfoLevel il = new InfoLevel(config, separators);
            // The layout must be set before the decorum and the deck read placements from it.
            m_LayoutMgr.SetLayout(il);
            mDecorumManager.ReinitDecorum(il.m_NumberTarget, il.m_Tips);

            new WaitForSeconds(1f);

            actionManager.Add(MakeLevel(il));

        }

        private ActionBase MakeLevel(InfoLevel il)
        {
            // Building the deck and resetting it are separate steps, so every card exists before
            // Reset starts each card's writing or recording and zeroes the finished count.
            ActionSerie ret = new ActionSerie();
            ret.AddAction(() =>
            {
                m_DeckMgr.ProvideNewDeck(il, m_DeckContainer);
            });
            ret.AddAction(() =>
            {
                m_DeckMgr.Reset();
            });

            return ret;
        }
        private ActionBase LaunchFirework(System.Action _func = null, bool _letFireworks = false, bool _allowFirework = true)
        {
            // Declared outside the lambdas so the step that starts the sound and the step that
            // stops it share the same AudioSource.
            AudioSource m_FireworkAudio = null;
            ActionSerie ret = new ActionSerie();
            ret.AddAction(new ActionWait(2f));
            ret.AddAction(() =>
            {
                m_DeckMgr.Clear();
                mDecorumManager.Clear();
                m_LayoutMgr.Clear();
            });
            // With a firework, it is started with its sound and kept for 1.5 s. Unless
            // _letFireworks is set, it is then hidden and the sound object is destroyed half a
            // second later. With the defaults that is about 3.5 s before _func runs.
            if (_allowFirework && m_FireWork != null)
            {
                ret.AddAction(() =>
                {
                    m_FireworkAudio = SoundMgr.PlaySoundOnCam("Sound/feudar", 0.75f);
                    m_FireWork.SetActive(true);
                });
                ret.AddAction(new ActionWait(1.5f));
                if (!_letFireworks)
                    ret.AddAction(() =>
                    {
                        m_FireWork.SetActive(false);
                        if (m_FireworkAudio != null)
                            Destroy(m_FireworkAudio.gameObject, 0.5f);
                    });
            }
            if (_func != null)
                ret.AddAction(_func);

            return ret;
        }
        #endregion

        private void LevelCompletedConditional(bool _IsSuccess)
        {
            // Runs the same sequence whatever _IsSuccess holds: the wait, cleanup and firework
            // first, then the quiz advances as a right answer.
            ActionSerie AS = new ActionSerie();
            AS.AddAction(LaunchFirework(null, false, true));
            AS.AddAction(() =>
            {
                m_NextStep = 1;
                RightAnswer();
            });

            actionManager.Add(AS);
        }
    }

    public class CalligraphyQuizConfig : TalreLin.School.Core.Activities.ActivityQuizConfig
    {
        public int Number { get; set; }
        public int Layout { get; set; }
        public string Tips { get; set; }
        public string LineType { get; set; }
        public string Size { get; set; }

        public CalligraphyQuizConfig()
        {
            Number = 0;
            Layout = 0;
            Tips = "";
            LineType = "";
            Size = "";
        }
    }

}
