/*
 * Runs a card matching quiz. ComputeConfig clears the previous cards and builds pairs of them from
 * the config: a value in two representations, a card as picture and as text, or a card with one of
 * its tags. It then packs the cards inside a screen-sized box collider and hooks each card's match
 * and mismatch events. The cards live in m_LGO. Once every entry is null, UpdateInternal calls
 * Next once, which records a right answer and plays a cheer. More mismatches than m_ErrorMax lock
 * the star bar and record a wrong answer; fewer only track an error.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using System;
using System.Linq;
using TalreLin.School.Core.Tools.Card.Scripts;

namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts {
    public class Game_MatchMaking_Quiz : ActivityQuizController<MatchMakingQuizConfig> {

        public List<MatchMakingQuizConfig> m_LProg = new List<MatchMakingQuizConfig>();
        public int m_ValueTest = 3;
        /// <summary>
        /// Holds every card created by the current ComputeConfig. Unity's null check treats
        /// destroyed entries as null, which IsEmpty relies on.
        /// </summary>
        public List<GameObject> m_LGO = new List<GameObject>();
        public GameObject m_CardPrefab;
        public GameObject m_CardMatchMakingPrefab;
        
        [Inject] private ValueableBk m_VlbBk;
        /// <summary>
        /// The play area. StartInternal sizes it to 90% of the camera view, and its bounds limit
        /// both packing and dragging.
        /// </summary>
        public BoxCollider m_BxColl;
        
        /// <summary>
        /// Mismatches allowed per round before failure. With 2, the third mismatch fails the round.
        /// </summary>
        [SerializeField] private int m_ErrorMax = 2;
        
        private bool m_GameStarted = false;

        private int m_ErrorCount = 0;
        
        public MatchMakingBundleLocalizer bundleLocalizer;

        /// <summary>
        /// Makes UpdateInternal call Next only once per emptied round; ComputeConfig resets it.
        /// </summary>
        private bool AddStepHasBeenCalled = false;

        private enum CombinationType
        {
            Numerical,
            Textual,
            Logical
        }

        protected override void StartInternal() {
            Vector3 Scl = Vector3.zero;
            // Orthographic size is half the view height. Height is size*2 and width is
            // height*aspect, both scaled by 0.9. Size 5 and aspect 1.6 give 14.4 by 9.
            Scl.x = Camera.main.orthographicSize * 2 * Camera.main.aspect * 0.9f;
            Scl.y = Camera.main.orthographicSize * 2 * 0.9f;
            Scl.z = 0.1f;
            m_BxColl.size = Scl;

            base.StartInternal();
        }


        public void Next() {
            RightAnswer();
            ActAppears();
            // The error count restarts for the next round.
            m_ErrorCount = 0;

            List<string> lAudios = new List<string>();
            lAudios.Add("yeah_01");
            lAudios.Add("yeah_03");
            // yeah_03 appears twice, so it is picked two times out of three.
            lAudios.Add("yeah_03");
            string audioKey = lAudios[UnityEngine.Random.Range(0, lAudios.Count)];
            SoundMgr.PlaySoundOnCam("Sounds/" + audioKey, 1);
        }

        public override void ComputeConfig(MatchMakingQuizConfig config) {
            base.ComputeConfig(config);
            m_GameStarted = true;
            // Destroys the previous cards before new ones go into m_LGO, so old cards are not
            // packed or counted again.
            Destroy();
            
            CombinationType combinationType;
            // A missing or unknown CombinationType string falls back to Numerical.
            if (!Enum.TryParse(config.CombinationType, out combinationType))
            {
                combinationType = CombinationType.Numerical;
            }

            // The integer Random.Range excludes its max, hence +1. The defaults NbrMin 2 and
            // NbrMax 5 give 2 to 5 pairs, each adding two cards.
            int cardNumber = UnityEngine.Random.Range(config.NbrMin, config.NbrMax + 1);

            if (combinationType == CombinationType.Numerical)
            {
                ComputeNumericalCombinations(config, cardNumber);
            }
            else
            {
                ComputeNonNumericalCombinations(config, combinationType, cardNumber);
            }

            // Packing waits until every card of the round exists.
            Pack();
            for (int i = 0; i < m_LGO.Count; i++) {
                m_LGO[i].gameObject.GetComponentRecu<CardSelector>().Init();
                CardComparer comparer = m_LGO[i].gameObject.GetComponentRecu<CardComparer>();
                comparer.m_OnMatch += OnMatch;
                comparer.m_OnDisMatch += OnDisMatch;
                // Each card can only be dragged within the collider's world bounds.
                this.LimitDragToScreenBounds(comparer, m_BxColl.bounds);
            }

            AddStepHasBeenCalled = false;
        }
        
        /// <summary>
        /// Pools the cards of every bundle named in LRep; GetBundle throws for an unknown name. The
        /// pair count is capped at the pool size. Only the Textual and Logical types add cards
        /// here.
        /// </summary>
        private void ComputeNonNumericalCombinations(MatchMakingQuizConfig conf, CombinationType combinationType, int cardNumber)
        {
            List<string> lSz = AppUtils.SplitText(conf.LRep, separators);
            List<MatchMakingCard> cards = new List<MatchMakingCard>();
            foreach (string sz in lSz)
            {
                cards.AddRange(bundleLocalizer.GetBundle(sz).Cards);
            }

            cardNumber = Mathf.Min(cardNumber, cards.Count());
            
            if (combinationType == CombinationType.Textual)
            {
                ComputeTextualCombinations(conf, cards, cardNumber);
                return;
            }

            if (combinationType == CombinationType.Logical)
            {
                ComputeLogicalCombinations(conf, cards, cardNumber);
                return;
            }
        }

        /// <summary>
        /// Each pair is the same randomly drawn card, shown once as text and once as a picture.
        /// </summary>
        private void ComputeTextualCombinations(MatchMakingQuizConfig conf, List<MatchMakingCard> cards, int cardNumber)
        {
            for (int i = 0; i < cardNumber; i++)
            {
                MatchMakingCard randomCard = AppUtils.GetElt(cards);
                m_LGO.Add(CreateCardMatchMaking(randomCard, isTextCard: true));
                m_LGO.Add(CreateCardMatchMaking(randomCard, isTextCard: false));
            }
        }
        
        /// <summary>
        /// Builds cardNumber-1 random tag-and-card pairs, then one final pair. Example with 3: if
        /// both drawn tags are A, the last pair uses a tag other than A. If cardNumber is 1, the
        /// loop adds nothing, associatedTags stays empty, and one random pair is added.
        /// </summary>
        private void ComputeLogicalCombinations(MatchMakingQuizConfig conf, List<MatchMakingCard> cards, int cardNumber)
        {
            // Do not take a card without tags
            cards = cards.Where(card => card.tags.Count() > 0).ToList();
            
            cardNumber = Mathf.Min(cardNumber, cards.Count()); // We take at most one pair per tagged card

            // First we test that at least 2 distinct tags exist among the cards
            IEnumerable<MatchMakingCard.Tag> uniqueTags = cards.SelectMany(x => x.tags).Distinct();
            List<MatchMakingCard.Tag> associatedTags = new List<MatchMakingCard.Tag>();
            // Needs at least two distinct tags so that an intruder tag can always be found below.
            // Tags are told apart by tagValue.
            if (uniqueTags.Count() < 2)
            {
                throw new Exception($"Tags count must be greater to 2 in these bundles : {conf.LRep} to manage Logical combination");
            }

            for (int i = 0; i < cardNumber - 1; i++)
            {
                MatchMakingCard randomCard = AppUtils.GetElt(cards);
                MatchMakingCard.Tag randomTag = randomCard.tags[UnityEngine.Random.Range(0, randomCard.tags.Count())];
                associatedTags.Add(randomTag);
                m_LGO.Add(CreateCardMatchMaking(randomTag));
                m_LGO.Add(CreateCardMatchMaking(randomCard, isTextCard:false, useTags: true));
            }
            
            
            // If every pair so far uses the same tag, add an intruder pair with another tag
            if (associatedTags.Distinct().Count() == 1)
            {
                // The tag shared by all other pairs.
                MatchMakingCard.Tag singularityTag = associatedTags.Distinct().First();
                // Card that does not get it
                MatchMakingCard intruderCard = cards.First(c => c.tags.Any(t => !t.Equals(singularityTag)));
                // The check above guarantees that some tagged card has a tag other than
                // singularityTag, so neither First call throws.
                MatchMakingCard.Tag intruderTag = intruderCard.tags.First(t => !t.Equals(singularityTag));
                m_LGO.Add(CreateCardMatchMaking(intruderTag));
                m_LGO.Add(CreateCardMatchMaking(intruderCard, isTextCard:false, useTags: true));
                return;
            }

            // The earlier tags already differ, so any random card and tag completes the set.
            MatchMakingCard noMatter = AppUtils.GetElt(cards);
            MatchMakingCard.Tag noMatterTag = noMatter.tags[UnityEngine.Random.Range(0, noMatter.tags.Count())];
                
            m_LGO.Add(CreateCardMatchMaking(noMatterTag));
            m_LGO.Add(CreateCardMatchMaking(noMatter, isTextCard:false, useTags: true));
        }
        
        private void ComputeNumericalCombinations(MatchMakingQuizConfig conf, int cardNumber)
        {
            // Pairs are drawn from the values ValueMin..ValueMax, and the pair count is capped at
            // how many values there are.
            List<int> lValue = AppUtils.CreateIntList(conf.ValueMin, conf.ValueMax);
            
            cardNumber = Mathf.Min(cardNumber, lValue.Count);
            
            List<int> lForceValue = new List<int>();
            // Any LForceValue other than the text "null" is parsed with int.Parse, which throws on
            // non-numeric entries. Its values then replace the pool and set the pair count to
            // their number.
            if (conf.LForceValue != "null")
            {
                lForceValue = AppUtils.Split(conf.LForceValue, int.Parse, separators);
            }
            if (lForceValue.Count > 0)
            {
                cardNumber = lForceValue.Count;
                lValue.Clear();
                lValue.AddRange(lForceValue);
            }
            
            for (int i = 0; i < cardNumber; i++)
            {
                // LRep is split again for every pair, so removing the first pick makes the second
                // representation differ from it. LRep therefore needs at least two entries.
                List<string> lSz = AppUtils.SplitText(conf.LRep, separators);
                int value = AppUtils.GetElt(lValue);
                m_LGO.Add(CreateCard(GetSz(lSz, true), value, conf.ValueMax));
                m_LGO.Add(CreateCard(GetSz(lSz, false), value, conf.ValueMax));
            }
        }

        /// <summary>
        /// Gives the draggable absolute (non-local) limits taken from the collider's world min and
        /// max.
        /// </summary>
        private void LimitDragToScreenBounds(Dragable dragable, Bounds bounds) {
            dragable.m_BornIsLocal = false;
            dragable.m_Born = Vector2.one;
            dragable.m_BornMin = bounds.min;
            dragable.m_BornMax = bounds.max;
        }

        /// <summary>
        /// Makes a card that shows the given card as text or as a picture, optionally through its
        /// tags. The overload below makes a card showing only a tag. Both use the "MatchMaking"
        /// valuable element.
        /// </summary>
        private GameObject CreateCardMatchMaking(MatchMakingCard card, bool isTextCard, bool useTags = false) {
            GameObject Element = m_VlbBk.GetElement("MatchMaking");
            GameObject Inst = instantiator.InstantiatePrefab(m_CardMatchMakingPrefab);
            CardMatchMaking Cd = Inst.GetComponent<CardMatchMaking>();
            Cd.m_ObjToCreate = Element;
            Cd.Compute(card, isTextCard, useTags);
            AlignCard(Inst);
            return Inst;
        }

        private GameObject CreateCardMatchMaking(MatchMakingCard.Tag tag) {
            GameObject Element = m_VlbBk.GetElement("MatchMaking");
            GameObject Inst = instantiator.InstantiatePrefab(m_CardMatchMakingPrefab);
            CardMatchMaking Cd = Inst.GetComponent<CardMatchMaking>();
            Cd.m_ObjToCreate = Element;
            Cd.Compute(tag);
            AlignCard(Inst);
            return Inst;
        }
        
        private void AlignCard(GameObject gameObject){
            // After parenting, the card is placed at this controller's origin. The integer
            // Random.Range gives a tilt from -45 to 44 degrees.
            gameObject.transform.parent = transform;
            gameObject.transform.localPosition = Vector3.zero;
            AppUtils.SetZRot(gameObject, UnityEngine.Random.Range(-45, 45));
        }

        private GameObject CreateCard(string _obj, int _value, int _maxValue) {
            string Obj = _obj;
            // The config name Coins maps to the draggable coins element.
            if (Obj == "Coins") {
                Obj = "Vlb_CoinsDragable";
            }

            GameObject Element = m_VlbBk.GetElement(Obj);
            // A missing element is only logged, and card creation continues with null.
            if (Element == null) {
                Debug.Log(Obj);
            }
            GameObject Inst = CreateCard_LL(Element, _value, _maxValue).gameObject;
            AlignCard(Inst);

            return Inst;
        }

        private CardVlb CreateCard_LL(GameObject _valuable, int _value, int _maxValue) {
            GameObject Inst = instantiator.InstantiatePrefab(m_CardPrefab);
            CardVlb Cd = Inst.GetComponent<CardVlb>();
            Cd.m_ObjToCreate = _valuable;
            Cd.Compute(_value, _maxValue);
            return Cd;
        }

        protected override void UpdateInternal() {
            // Runs once per round, after a config has started and every card is gone. It then
            // unlocks the star bar.
            if (!AddStepHasBeenCalled && m_GameStarted && IsEmpty()) {
                AddStepHasBeenCalled = true;
                Next();
                m_StarBar.Unlock();
            }

            base.UpdateInternal();
        }

        /// <summary>
        /// Also true when m_LGO has no entries at all.
        /// </summary>
        private bool IsEmpty() {
            bool IsEmpty = true;
            for (int i = 0; i < m_LGO.Count; i++) {
                if (m_LGO[i] != null) {
                    IsEmpty = false;
                }
            }
            return IsEmpty;
        }

        /// <summary>
        /// Scales each remaining card from zero up to its own scale over 0.2 s with BackIn easing.
        /// Card i starts after i*0.05 s, and skipped null entries still use up their index. All of
        /// these run inside one parallel action.
        /// </summary>
        private void ActAppears() {
            ActionParallel ActPara = new ActionParallel();
            for (int i = 0; i < m_LGO.Count; i++) {
                GameObject Go = m_LGO[i];
                if (Go == null) {
                    continue;
                }
                Vector3 Scl = Go.transform.localScale;
                Go.transform.localScale = Vector3.zero;

                //Action
                ActionSerie ActSer = new ActionSerie();
                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackIn, Vector3.zero, Scl, 0.2f);
                // Go is a fresh local on each pass, so every delegate scales its own card.
                ActInt.m_UpdateValue += delegate {
                    Go.transform.localScale = ActInt.GetValue();
                };

                ActSer.AddAction(new ActionWait(i * 0.05f));
                ActSer.AddAction(ActInt);

                ActPara.AddAction(ActSer);
            }

            actionManager.Add(ActPara);
        }

        /// <summary>
        /// Picks a random entry. With _remove, the entry is also taken out of the list so that a
        /// later pick differs. Removing the last remaining entry throws instead.
        /// </summary>
        private string GetSz(List<string> _lSz, bool _remove) {

            int Id = UnityEngine.Random.Range(0, _lSz.Count);
            string Sz = _lSz[Id];
            if (_remove) {
                if (_lSz.Count == 1)
                {
                    throw new InvalidOperationException($"Cannot remove last LRep to chose from. Current activity {GetActivityName()} is not well configured. You may have set a single value in the LRep, which is not supported");
                } 
                _lSz.RemoveAt(Id);
            } 
            return Sz;
        }

        private void Destroy() {
            for (int i = 0; i < m_LGO.Count; i++) {
                // The argument makes this call resolve to Unity's Object.Destroy rather than to
                // this method.
                Destroy(m_LGO[i]);
            }
            m_LGO.Clear();
        }

        private void Pack() {
            Packer Pkr = new Packer(m_BxColl);
            Pkr.m_AllowFill = true;
            Pkr.m_AllowReduce = true;
            Pkr.m_Recenter = true;
            Pkr.m_FitScale = true;
            Pkr.m_IterationNbr = 1000;
            Pkr.m_SclCol = 0.8f;

            // Arranges every card in m_LGO inside the box collider with the settings above.
            Pkr.Pack(m_LGO, null);
        }

        private void OnMatch() {
        }
        private void OnDisMatch() {
            // Pre-increment: with m_ErrorMax 2, mismatches 1 and 2 only track an error, and the
            // third locks the star bar and records a wrong answer.
            if (++m_ErrorCount > m_ErrorMax) {
                m_StarBar.Lock();
                WrongAnswer();
            } else {
                TrackError();
            }
        }
    }
}
