/*
 * Runs a number-line placement quiz. ComputeConfig builds a round by drawing spots from the
 * configured range and creating one card per spot, each showing an element from the LRep list;
 * some cards hide their own star and put a star on the line at their spot instead. Each frame,
 * UpdateInternal follows the card grabbed through the touch manager and draws a link line while
 * the card is near the target horizontally. On release, FillNbrline compares the drop height with
 * the card's value. Correct cards end in a star animation and leave m_LCard, wrong ones bounce
 * back, and an empty m_LCard adds the next progression step once.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.NbrLine;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Tools.NbrLineC;
using Zenject;
using VALROVIA.Core;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Activities.NumberLineD_Quiz;

namespace TalreLin.School.Activities.NumberLineC_Quiz
{
    public class NumberLineCQuizConfig : ActivityQuizConfig
    {
        public int RangeMin { get; set; }
        public int RangeMax { get; set; }
        public int NbrMin { get; set; }
        public int NbrMax { get; set; }
        public string LRep { get; set; }
        /// <summary>
        /// Selects the star threshold used in ComputeConfig: 0 gives 12 (no star), 2 gives 0 (a
        /// star every time), and any other value gives 5.
        /// </summary>
        public int Mode { get; set; }

        public NumberLineCQuizConfig()
        {
            Back = 1;
        }
    }

    public class NbrLineCQuiz : ActivityQuizController<NumberLineCQuizConfig>
    {
        [SerializeField] NbrLineC m_NbrLine;
        CardNbrLine m_CurrentCard;

        [SerializeField] private LineRenderer linkLine;
        [SerializeField] private Transform linkTargetTransform;
        /// <summary>
        /// Compared only with the horizontal distance between the held card and
        /// linkTargetTransform.
        /// </summary>
        [SerializeField] private float linkMaxDistance = 3f;
        /// <summary>
        /// Recomputed every frame while a card is held; it controls both the link line's visibility
        /// and whether a release counts as a drop.
        /// </summary>
        private bool canLink;

        [Inject] private MultiTouchMgr m_TchMgr;
        [Inject] private ValueableBk m_VlbBk;
        [SerializeField] private CardNbrLine m_CdLinePrefab;
        [SerializeField] private BoxCollider m_BxCol;
        [SerializeField] private GameObject m_StarPrefab;
        [SerializeField] private GameObject m_RootCard;
        /// <summary>
        /// Makes sure the next step is added only once per round; ComputeConfig resets it.
        /// </summary>
        private bool AddStepHasBeenCalled = false;

        List<CardNbrLine> m_LCard = new List<CardNbrLine>();
        /// <summary>
        /// Keyed by spot value; it holds the stars placed on the line for cards whose own star is
        /// hidden.
        /// </summary>
        Dictionary<int, GameObject> m_DStar = new Dictionary<int, GameObject>();

        public override void ComputeConfig(NumberLineCQuizConfig config)
        {
            // Pending animations from the previous round are dropped before its cards and stars
            // are destroyed.
            actionManager.Clear();
            base.ComputeConfig(config);
            m_RootCard.ClearAllChild();
            m_LCard.Clean();
            m_LCard.ApplyFunc(x => GameObject.Destroy(x.gameObject));
            m_LCard.Clear();

            foreach (int i in m_DStar.Keys)
            {
                GameObject.Destroy(m_DStar[i]);
            }
            m_DStar.Clear();

            List<string> lRep = AppUtils.SplitText(config.LRep, separators);
            // Random.Range with ints excludes the upper bound, so the +1 makes NbrMax a possible
            // count.
            int nbr = UnityEngine.Random.Range(config.NbrMin, config.NbrMax + 1);
            List<int> lSpot = AppUtils.CreateIntList(config.RangeMin, config.RangeMax, 1);
            // Caps the card count at the number of spots, so a range with 5 spots and NbrMax 8
            // yields at most 5 cards.
            nbr = Mathf.Min(nbr, lSpot.Count);

            for (int i = 0; i < nbr; i++)
            {
                int spot = AppUtils.GetElt(lSpot, true);
                string valueable = AppUtils.GetElt(lRep, false);
                m_LCard.Add(CreateCard(m_VlbBk.GetElement(valueable), spot));

                int starThreshold = 5;
                if (config.Mode == 0)
                    starThreshold = 12;
                else if (config.Mode == 2)
                    starThreshold = 0;

                // Random.Range(0, 11) returns 0 to 10, so threshold 5 puts a star on the line in 6
                // out of 11 cases, and 12 never does.
                if (UnityEngine.Random.Range(0, 11) >= starThreshold)
                {
                    m_LCard[i].ShowStar(false);
                    GameObject star = instantiator.InstantiatePrefab(m_StarPrefab);
                    star.transform.parent = m_NbrLine.transform;
                    star.transform.localScale = Vector3.one * .4f;
                    // The line's local y equals the value, the same mapping FillNbrline uses when
                    // it reads a value back from a world position.
                    star.transform.localPosition = new Vector3(2f, spot, 0f);
                    m_DStar.Add(spot, star);
                }
            }
            // Lays the new cards out inside the box collider area.
            new Packer(m_BxCol) { m_AllowFill = false }.Pack(m_LCard.ToGameObject());
            AddStepHasBeenCalled = false;
        }

        CardNbrLine CreateCard(GameObject _objToCreate, int _value)
        {
            CardNbrLine cd = instantiator.InstantiatePrefabForComponent<CardNbrLine>(m_CdLinePrefab);
            cd.m_ObjToCreate = _objToCreate;
            cd.SetValue(_value);
            // Every card starts at the origin, and the Packer then sets its final position.
            cd.transform.position = Vector3.zero;
            return cd;
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();
            // m_LCard only shrinks inside ActWinStar, after a card's star animation, so the step
            // waits for the last correct card to finish animating.
            if (!AddStepHasBeenCalled && m_LCard.Count == 0)
            {
                AddStepHasBeenCalled = true;
                progressionController.AddStep(m_NextStep);
            }
            LinkCard();
        }

        /// <summary>
        /// When no card is held, it looks for a click-down on a touchable whose root carries a
        /// CardNbrLine. When a card is held, it measures the link distance and, once nothing is
        /// touched any more, treats that as a release and drops the card if it is close enough.
        /// </summary>
        void LinkCard()
        {

            if (!m_CurrentCard)
            {
                if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown && m_TchMgr.CurrentTouchable != null && m_TchMgr.CurrentTouchable.GetRoot().gameObject.GetComponentRecu<CardNbrLine>() != null)
                {
                    m_CurrentCard = m_TchMgr.CurrentTouchable.GetRoot().gameObject.GetComponent<CardNbrLine>();
                }
            }
            else
            {
                // Example: with the target at x 0, a card at x 2.5 and the default max distance of
                // 3, the card can link.
                float diff = Mathf.Abs(linkTargetTransform.position.x - m_CurrentCard.transform.position.x);
                canLink = diff < linkMaxDistance;

                if (m_TchMgr.CurrentTouchable == null)
                {
                    if (canLink)
                    {
                        FillNbrline(m_CurrentCard);
                    }
                    canLink = false;
                    m_CurrentCard = null;
                }
            }

            ComputeLink();
        }

        void ComputeLink()
        {
            // The active state is only written when it changes.
            if (linkLine.gameObject.activeSelf != canLink)
            {
                linkLine.gameObject.SetActive(canLink);
            }

            if (!canLink) return;

            Vector3 position = m_CurrentCard.transform.position;
            // Clamped to 1 to 100, as in FillNbrline, so the line points at the same spot where
            // the card would land.
            int cardValue = Mathf.Clamp(m_NbrLine.GetValueFromWorldPos(position), 1, 100);
            Vector3 linkPosition = new Vector3(linkTargetTransform.position.x, m_NbrLine.transform.TransformPoint(new Vector3(0, cardValue, 0)).y);

            if (linkLine.GetPosition(0) != position) linkLine.SetPosition(0, position);
            if (linkLine.GetPosition(1) != linkPosition) linkLine.SetPosition(1, linkPosition);
        }

        void FillNbrline(CardNbrLine _card)
        {
            Vector3 pos = _card.transform.position;
            // The value comes from the drop height, so only the vertical position picks the spot.
            int Spot = Mathf.Clamp(m_NbrLine.GetValueFromWorldPos(pos), 1, 100);

            bool starIsVisible = _card.StarIsVisible;
            bool isCorrect = _card.IntValue == Spot;
            // A card whose star was moved to the line also needs a line star at the dropped spot
            // to count as correct.
            if (!starIsVisible) isCorrect &= m_DStar.ContainsKey(Spot);

            // The card is always animated onto the line first, and the win or reject actions run
            // after that in the same series.
            _card.transform.parent = m_RootCard.transform;

            ActionSerie ActCard = new ActionSerie();
            ActCard.AddAction(ActCardInLine(_card, Spot));

            if (isCorrect)
            {
                m_LCard.Clean();
                // With its colliders removed, a placed card can't be grabbed again.
                _card.gameObject.DestroyAll<BoxCollider>();

                GameObject star = instantiator.InstantiatePrefab(m_StarPrefab);
                // The win star starts 2 units in front of the camera at scale 4 and stays hidden
                // until the star action uses it.
                Vector3 camPos = Camera.main.transform.position;
                camPos.z += 2f;

                star.transform.position = camPos;
                star.transform.localScale = Vector3.one * 4f;
                star.SetActive(false);

                if (!starIsVisible)
                {
                    // The line star is only removed after the card has reached the line.
                    ActCard.AddAction(() =>
                    {
                        GameObject.Destroy(m_DStar[Spot]);
                        m_DStar.Remove(Spot);
                    });
                }
                ActCard.AddAction(new ActionInsertActionArg<CardNbrLine, GameObject>(ActWinStar, _card, star));
            }
            else
            {
                Vector3 dstg = m_NbrLine.transform.TransformPoint(new Vector3(0, Spot, 0));
                // The card returns to a fixed x of 7 at the height of the spot it was dropped on.
                dstg.x = 7f;
                dstg.z = 0f;

                // Touch is off while the card bounces back, so it can't be grabbed mid-animation;
                // it is turned back on just before WrongAnswer.
                _card.m_Tch.enabled = false;

                ActCard.AddAction(new ActionWait(.25f));
                ActCard.AddAction(new ActionInsertActionArg<CardNbrLine, Vector3>(RejectCard, _card, dstg));

                ActCard.AddAction(() => { _card.m_Tch.enabled = true; WrongAnswer(); });
            }

            actionManager.Add(ActCard);
        }

        /// <summary>
        /// The error is shown first, then position and scale animate together for 0.35 s back to
        /// scale 1 at the given point, with the card detached from its parent.
        /// </summary>
        ActionBase RejectCard(CardNbrLine _cd, Vector3 _pos)
        {
            ActionSerie ActS = new ActionSerie();

            Vector3 StartPos = _cd.transform.position;
            Vector3 StopPos = _pos;

            if (_cd != null)
            {
                _cd.transform.parent = null;
            }

            ActionInterpolateVec3 ActIntP = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.SineInOut, StartPos, StopPos, .35f);
            ActIntP.m_UpdateValue += () => { if (_cd != null) { _cd.transform.position = ActIntP.GetValue(); } };

            ActionInterpolateVec3 ActIntS = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ExpoOut, _cd.transform.localScale, Vector3.one, .35f);
            ActIntS.m_UpdateValue += () => { if (_cd != null) { _cd.transform.localScale = ActIntS.GetValue(); } };

            ActionParallel ActP = new ActionParallel();
            ActP.AddAction(ActIntP);
            ActP.AddAction(ActIntS);

            ActS.AddAction(() => errorNotifier.DisplayError());
            ActS.AddAction(ActP);

            return ActS;
        }

        ActionBase ActWinStar(CardNbrLine _card, GameObject _star)
        {
            ActionSerie serie = new ActionSerie();

            // Parenting the star to the card root lets ComputeConfig's ClearAllChild remove it in
            // the next round.
            _star.transform.parent = m_RootCard.transform;
            serie.AddAction(new ActionCardStar(_card, _star));
            // Taking the card out of m_LCard only after the star action lets UpdateInternal detect
            // the end of the round.
            serie.AddAction(() => m_LCard.Remove(_card));
            return serie;
        }

        /// <summary>
        /// Over 0.35 s the card moves to 2 world units right of the line at its value's height and
        /// shrinks to a quarter of its size.
        /// </summary>
        ActionBase ActCardInLine(CardNbrLine _card, int _value)
        {
            ActionSerie serie = new ActionSerie();

            Vector3 cardPos = _card.transform.position;
            Vector3 targetPos = m_NbrLine.transform.TransformPoint(new Vector3(0, _value, 0));
            targetPos.x += 2f;

            // Position.
            ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.SineInOut, cardPos, targetPos, .35f);
            ActIntV.m_UpdateValue += () => _card.transform.position = ActIntV.GetValue();

            // Scale.
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.SineInOut, _card.transform.localScale, Vector3.one * 0.25f, .35f);
            ActIntScl.m_UpdateValue += () => _card.transform.localScale = ActIntScl.GetValue();

            ActionParallel parallel = new ActionParallel();
            parallel.AddAction(ActIntScl);
            parallel.AddAction(ActIntV);

            serie.AddAction(parallel);

            return serie;
        }

    }
}
