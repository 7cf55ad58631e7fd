/*
 * Runs one counting quiz: it scatters clones of a target sprite among other sprites inside an
 * arena, shows the target sprite, and the child answers by touching a number card. StartInternal
 * prepares three card decks and the sprite catalogue and starts CountingShapeState, which Update
 * then ticks every frame. ComputeConfig builds each question: it picks the answer and sprite,
 * rebuilds and packs the objects, and shows the deck sized for FindMax. A card touch passes the
 * number to the state machine, which calls back into BounceGameObject, SetSpriteToCountMovement
 * and NextAnswer. NextAnswer reports progress once per question.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;
using Ease = VALROVIA.Core.Math.Ease;
using Zenject;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeGame : ActivityQuizController<CountingShapeQuizConfig>
    {
        [Inject] public IInstantiator instantiator;

        #region Editor Fields
        [SerializeField]
        private CardDeck m_CardDeckHalf;
        [SerializeField]
        private CardDeck m_CardDeck;
        [SerializeField]
        private CardDeck m_CardDeck2Row;
        /// <summary>
        /// The deck shown for the current question; ComputeConfig sets it.
        /// </summary>
        public CardDeck m_CardDeckCurrent;
        [SerializeField]
        private GameObject m_ModelDirectory;
        [SerializeField]
        private GameObject m_InstanceDirectory;

        [SerializeField]
        private BoxCollider m_ArenaBox;

        public FeedbackPlayer m_AnimEnd;
        public CountingShapeShowNum m_ShowNumModel;
        public CountingShapeShowNum m_ShowNumError;

        [SerializeField]
        private SpriteRenderer m_SpriteToCount;

        [SerializeField]
        private CountingShapeDrawLine m_ShapeDraw;
        #endregion

        #region Scene private fields
        /// <summary>
        /// Sprite catalogue; m_CurrentSprite and the other-sprite indices point into it, in child
        /// order of m_ModelDirectory.
        /// </summary>
        private SpriteRenderer[] m_ASprite;
        /// <summary>
        /// Objects of the current question; the first m_CurrentAnswer entries are the target
        /// clones.
        /// </summary>
        private List<GameObject> m_LGameObject;
        private CountingShapeState m_CountingShapeState;

        private int m_CurrentAnswer;
        private int m_CurrentSprite;
        #endregion

        /// <summary>
        /// Makes NextAnswer report at most once per question; reset at the end of ComputeConfig.
        /// </summary>
        private bool AddStepHasBeenCalled;

        protected override void StartInternal()
        {
            // The decks hold 5, 10 and 20 cards valued from 1, and every deck routes touches to
            // TouchCard.
            m_CardDeckHalf.Compute(new List<int> { 1, 2, 3, 4, 5 });
            m_CardDeckHalf.AddTouchMethod<ValuableBase>(TouchCard);

            m_CardDeck.Compute(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
            m_CardDeck.AddTouchMethod<ValuableBase>(TouchCard);

            m_CardDeck2Row.Compute(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 });
            m_CardDeck2Row.AddTouchMethod<ValuableBase>(TouchCard);

            m_ASprite = m_ModelDirectory.transform.GetComponentsInChildren<SpriteRenderer>();

            // ComputeConfig and Update both use this state object, so it is built here.
            m_CountingShapeState = new CountingShapeState(this);
            m_CountingShapeState.StartState(CountingShapeState.State.StartGame);
            
            base.StartInternal();
        }

        //Call every frame
        private void Update()
        {
            m_CountingShapeState.Update();
        }

        public override void ComputeConfig(CountingShapeQuizConfig config)
        {
            base.ComputeConfig(config);

            m_ShapeDraw.ClearAllLines();

            // Random.Range on ints excludes the upper bound, hence the +1. Example: FindMin 0 and
            // FindMax 5 give 1 to 5. The floor of 1 keeps the division in CreateLGameObject away
            // from zero.
            m_CurrentAnswer = Random.Range(System.Math.Max(1, config.FindMin), config.FindMax + 1);
            m_CurrentSprite = Random.Range(0, m_ASprite.Length);
            m_SpriteToCount.sprite = m_ASprite[m_CurrentSprite].sprite;

            if (m_LGameObject != null)
            {
                ClearLGameObject(m_LGameObject);
            }

            // Inclusive range for the total object count, with the same +1 as the answer.
            int NbTotal = Random.Range(config.NbTotalMin, config.NbTotalMax + 1);
            m_LGameObject = CreateLGameObject(NbTotal, m_CurrentAnswer, m_CurrentSprite);

            Packer packer = new Packer(m_ArenaBox)
            {
                m_FitScale = true,
                m_AllowFill = false,
                m_AllowReduce = true,
                m_SclCol = 1.5f
            };

            packer.Pack(m_LGameObject);

            //Start Game
            m_CountingShapeState.StartStatePresentQuestion();

            //Set CardDeck
            m_CardDeckHalf.gameObject.SetActive(false);
            // All decks are hidden first, and only the one chosen below is shown again.
            m_CardDeck.gameObject.SetActive(false);
            m_CardDeck2Row.gameObject.SetActive(false);

            // FindMax up to 5 uses the 5-card deck, 6 to 10 the 10-card deck, and above 10 the
            // 20-card deck. Example: FindMax 12 picks m_CardDeck2Row.
            if (config.FindMax <= 5)
            {
                m_CardDeckCurrent = m_CardDeckHalf;

            }
            else if (config.FindMax <= 10)
            {
                m_CardDeckCurrent = m_CardDeck;
            }
            else
            {
                m_CardDeckCurrent = m_CardDeck2Row;
            }

            m_CardDeckCurrent.gameObject.SetActive(true);

            AddStepHasBeenCalled = false;
        }

        /// <summary>
        /// Adds _CurrentAnswer target clones, then fills up to NbTotal from a pool of n = NbTotal /
        /// _CurrentAnswer other-sprite indices, which may repeat. Example: NbTotal 12 and answer 4
        /// give a pool of 3 indices, and 8 clones are drawn from it. If NbTotal is not more than
        /// the answer, the while loop adds nothing and the list holds only the answer's clones.
        /// </summary>
        private List<GameObject> CreateLGameObject(int NbTotal, int _CurrentAnswer, int _CurrentSprite)
        {
            List<GameObject> LGO = new List<GameObject>();

            for (int i = 0; i < _CurrentAnswer; i++)
            {
                GameObject go = Instantiate(m_ASprite[_CurrentSprite].gameObject);
                go.transform.parent = m_InstanceDirectory.transform;
                LGO.Add(go);
            }

            int n = NbTotal / _CurrentAnswer;
            List<int> LWhichSprite = new List<int>(n);
            for (int i = 0; i < n; i++)
            {
                // Draws 0 to Length-2, and a hit on the target index is moved up by one, so the
                // result is never the target sprite. Example: Length 5 and target 2 draw 0 to 3,
                // and a 2 becomes 3.
                int which = Random.Range(0, m_ASprite.Length - 1);

                if (which == _CurrentSprite)
                {
                    which++;
                }

                LWhichSprite.Add(which);
            }

            while (LGO.Count < NbTotal)
            {
                int which = Random.Range(0, LWhichSprite.Count);
                GameObject go = Instantiate(m_ASprite[LWhichSprite[which]].gameObject);
                go.transform.parent = m_InstanceDirectory.transform;
                LGO.Add(go);
            }

            return LGO;
        }

        /// <summary>
        /// Destroys each object and empties the same list in place.
        /// </summary>
        private void ClearLGameObject(List<GameObject> LGO)
        {
            for (int i = 0; i < LGO.Count; i++)
            {
                Destroy(LGO[i]);
            }

            LGO.Clear();
        }

        /// <summary>
        /// The index wraps modulo the object count, but the label uses the unwrapped number.
        /// Example: with 5 objects, which 7 labels object 2 with 8. An empty list does nothing.
        /// </summary>
        public void BounceGameObject(int which, bool _IsHappy)
        {
            if (m_LGameObject.Count > 0)
            {
                AddNumToGameObject(which % m_LGameObject.Count, which);
                which %= m_LGameObject.Count;
                var bouncer = m_LGameObject[which].GetComponent<CountingShapeBounce>();
                if (_IsHappy)
                {
                    bouncer.StartBounce();
                }
                else
                {
                    bouncer.StartNoNo();
                }
            }
        }

        public void AddNumToGameObject(int whichGO, int Num)
        {
            // Created through the Zenject instantiator so the prefab's injected fields are filled.
            var go = instantiator.InstantiatePrefab(m_ShowNumModel.gameObject);
            go.transform.parent = m_LGameObject[whichGO].transform;
            go.transform.localPosition = new Vector3(0.0f, -0.6f, 0.0f);
            // Num is zero-based, so +1 shows the count as it would be said aloud.
            go.GetComponentInChildren<CountingShapeShowNum>().SetNumber(Num + 1);
        }

        public GameObject GetObject(int which)
        {
            return m_LGameObject[which];
        }

        private void TouchCard(ValuableBase _NumCard)
        {
            int Num = _NumCard.IntValue;
            TestAnswer(Num);
            // Strokes drawn while counting are cleared after every card touch.
            m_ShapeDraw.ClearAllLines();
        }

        private void TestAnswer(int Num)
        {
            m_CountingShapeState.StartStateCountAnswer(m_CurrentAnswer, Num);
        }

        /// <summary>
        /// An AddStep of 0 or less is tracked as an error before being passed on. Calls after the
        /// first one for the same question are ignored.
        /// </summary>
        public void NextAnswer(int AddStep)
        {
            if (AddStepHasBeenCalled) return;
            AddStepHasBeenCalled = true;
            if (AddStep <= 0)
            {
                TrackError();
            }
            progressionController.AddStep(AddStep);
        }

        /// <summary>
        /// _t is clamped to 0..1 and moves the parent's local y from 11.45 at 0 to 8.45 at 1 with
        /// CircIn easing; x and z are kept.
        /// </summary>
        public void SetSpriteToCountMovement(float _t)
        {
            _t = Mathf.Clamp01(_t);
            var newLocalY = Interpolation.Interpolate(11.45f, 8.45f, _t, 1, Ease.CircIn);

            var pos = m_SpriteToCount.transform.parent.localPosition;
            pos.y = newLocalY;

            m_SpriteToCount.transform.parent.localPosition = pos;
        }
    }
}
