/*
 * Runs one round of a shape-counting quiz. ComputeConfig picks a target count, either a random
 * number between FindMin and FindMax or a fraction of the total read from config.Parts. It then
 * clones one randomly chosen shape model NbTotal times into the instance directory and packs the
 * clones into the arena box. Selected shapes are tracked through SelectGameObject, and TestAnswer
 * hands the target and the selected count to the CountingShape2State object, which Update drives
 * every frame. NextAnswer reports the result to the progression controller at most once per round,
 * because its guard is reset only in ComputeConfig.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.CountingShape_Quiz;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Fraction;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.CountingShape2_Quiz
{
    public class CountingShape2Game : ActivityQuizController<CountingShape2QuizConfig>
    {
        [Inject] public IInstantiator instantiator;

        // The Objects which will change every turn
        [SerializeField] private GameObject m_ModelDirectory;
        [SerializeField] private GameObject m_InstanceDirectory;
        [SerializeField] private BoxCollider m_ArenaBox;

        public CountingShapeShowNum m_NumberToCount;

        [SerializeField] private TextMesh m_TextInstruction;
        
        [SerializeField] private CountingShapeDrawLine m_ShapeDraw;

        public FeedbackPlayer m_AnimEnd;

        [SerializeField] private CountingShapeShowNum m_ShowNumModel;

        public CountingShapeShowNum m_ShowNumError;

        /// <summary>
        /// The shapes currently selected by the child; its Count is the answer that TestAnswer
        /// submits.
        /// </summary>
        private readonly List<GameObject> m_LActivGameObject = new List<GameObject>();

        /// <summary>
        /// Shape models found under m_ModelDirectory; each round clones the one at m_CurrentSprite.
        /// </summary>
        private CountingShapeOutline[] m_AShape;
        /// <summary>
        /// Null until the first round, then every clone of the current round, selected or not.
        /// </summary>
        private List<GameObject> m_LGameObject = null;

        private CountingShape2State m_CountingShape2State;

        public bool m_CurrentQuestionIsEquation = false;
        public int m_CurrentQuestion;
        private int m_CurrentSprite;

        protected override void StartInternal()
        {
            // m_AShape must be filled before ComputeConfig reads its length and elements.
            m_AShape = m_ModelDirectory.transform.GetComponentsInChildren<CountingShapeOutline>();

            m_CountingShape2State = new CountingShape2State(this);
            m_CountingShape2State.StartState(CountingShape2State.State.StartGame);

            base.StartInternal();
        }

        private void Update() => m_CountingShape2State.Update();

        /// <summary>
        /// Set by the first NextAnswer call of a round so that later calls return early;
        /// ComputeConfig clears it for the next round.
        /// </summary>
        bool AddStepHasBeenCalled = false;

        public override void ComputeConfig(CountingShape2QuizConfig config)
        {
            base.ComputeConfig(config);

            // Random.Range with ints excludes its upper bound, hence the +1 so that NbTotalMax can
            // be drawn.
            int NbTotal = Random.Range(config.NbTotalMin, config.NbTotalMax + 1);

            if (!string.IsNullOrEmpty(config.Parts))
            {
                m_CurrentQuestionIsEquation = true;
                int numerator = 0;
                int denominator = 1;

                if (FractionTextUtil.NamedFractionContainsNumberOfObjects(config.Parts))
                {
                    FractionTextUtil.ReadNamedFractionAndNumber(ref numerator, ref denominator, ref NbTotal, config.Parts);
                }
                else
                {
                    FractionTextUtil.ReadNamedFraction(ref numerator, ref denominator, config.Parts);
                }

                if (NbTotal % denominator != 0)
                {
                    // Example: NbTotal 7 and denominator 3 give 7 % 3 = 1, so 2 is added and
                    // NbTotal becomes 9.
                    NbTotal += denominator - NbTotal % denominator; // rounding up to a multiple of denominator
                }

                // With NbTotal a multiple of denominator the division is exact. Example: two
                // thirds of 9 gives 9 / 3 * 2 = 6 shapes to find.
                m_CurrentQuestion = NbTotal / denominator * numerator;

                m_NumberToCount.gameObject.SetActive(false);
                m_TextInstruction.gameObject.SetActive(true);
                m_TextInstruction.text = FractionTextUtil.ComputeTextInstruction(numerator, denominator);
            }
            else
            {
                m_NumberToCount.gameObject.SetActive(true);
                m_TextInstruction.gameObject.SetActive(false);
                
                m_CurrentQuestionIsEquation = false;
                m_CurrentQuestion = Random.Range(config.FindMin, config.FindMax + 1);
                m_NumberToCount.SetNumber(m_CurrentQuestion);
                // Keeps at least one shape more than the target. Example: target 5 with NbTotal 4
                // raises NbTotal to 6.
                if (NbTotal <= m_CurrentQuestion)
                {
                    NbTotal = m_CurrentQuestion + 1;
                    Debug.Log("CountingShape2 : NbTotalMin is too low");
                }
            }

            m_CurrentSprite = Random.Range(0, m_AShape.Length);

            // The previous round's clones are destroyed and the selection emptied, so no list
            // keeps references to destroyed objects.
            if (m_LGameObject != null) ClearLGameObject(m_LGameObject);
            m_LActivGameObject.Clear();

            m_LGameObject = CreateLGameObject(NbTotal, m_CurrentQuestion, m_CurrentSprite);
            new Packer(m_ArenaBox) { m_FitScale = true, m_AllowFill = false, m_AllowReduce = true, m_SclCol = 1.5f }.Pack(m_LGameObject);

            m_CountingShape2State.StartStatePresentQuestion();
            AddStepHasBeenCalled = false;
        }

        /// <summary>
        /// Clones the model at _CurrentSprite NbTotal times and parents each clone under
        /// m_InstanceDirectory.
        /// </summary>
        private List<GameObject> CreateLGameObject(int NbTotal, int _CurrentAnswer, int _CurrentSprite)
        {
            List<GameObject> LGO = new List<GameObject>();
            for (int i = 0; i < NbTotal; ++i)
            {
                GameObject obj = Object.Instantiate(m_AShape[_CurrentSprite].gameObject);
                obj.transform.parent = m_InstanceDirectory.transform;
                LGO.Add(obj);
            }

            return LGO;
        }

        private void ClearLGameObject(List<GameObject> LGO)
        {
            for (int i = 0; i < LGO.Count; ++i)
            {
                Object.Destroy(LGO[i]);
            }

            LGO.Clear();
        }

        public void SelectGameObject(GameObject _GO, bool _IsSelected)
        {
            if (_IsSelected)
            {
                m_LActivGameObject.Add(_GO);
            }
            else
            {
                m_LActivGameObject.Remove(_GO);
            }
        }

        /// <summary>
        /// Does nothing when the round has no clones. Otherwise it picks a clone with
        /// FindGameObject, labels it with which + 1, and plays either the bounce or the error
        /// animation with its sound.
        /// </summary>
        public void BounceGameObject(int which, bool _IsSelected, bool _IsError)
        {
            if (m_LGameObject.Count > 0)
            {
                GameObject GOToScal = FindGameObject(which, _IsSelected);
                AddNumToGameObject(GOToScal, which);

                CountingShapeBounce bounce = GOToScal.GetComponent<CountingShapeBounce>();
                if (_IsError)
                {
                    SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false);
                    bounce.StartNoNo();
                }
                else
                {
                    SoundMgr.PlaySoundOnCam("Sounds/blok2", 0.4f, false);
                    bounce.StartBounce();
                }
            }
        }


        public void AddNumToGameObject(GameObject GOparent, int Num)
        {
            // The label is created through the Zenject instantiator so that its components receive
            // injection. It sits 0.6 units below the parent and shows Num + 1, so index 0 reads 1.
            GameObject instance = instantiator.InstantiatePrefab(m_ShowNumModel.gameObject);

            instance.transform.parent = GOparent.transform;
            instance.transform.localPosition = new Vector3(0, -0.6f, 0);
            instance.GetComponentInChildren<CountingShapeShowNum>().SetNumber(Num + 1);
        }

        public void TestAnswer()
        {
            m_CountingShape2State.StartStateCountAnswer(m_CurrentQuestion, CountAnswer());
        }

        public void NextAnswer(int AddStep)
        {
            if (AddStepHasBeenCalled)
                return;

            AddStepHasBeenCalled = true;

            // A step of zero or less is recorded as an error before it is added.
            if (AddStep <= 0)
                TrackError();
            progressionController.AddStep(AddStep, true);
        }

        public bool IsShowingQuestion()
        {
            return m_CountingShape2State.IsShowingQuestion();
        }

        public void SetSpriteToCountMovement(float _t)
        {
            _t = Mathf.Clamp01(_t);
            // _t is clamped to 0..1 and eased with CircInOut to scale the number to count between
            // 8 and 2.
            float Scale = Interpolation.Interpolate(8f, 2f, _t, 1.0f, Ease.CircInOut);
            m_NumberToCount.transform.localScale = new Vector3(Scale, Scale, 1);
        }
        

        public int CountAnswer()
        {
            return m_LActivGameObject.Count;
        }

        /// <summary>
        /// With _IsSelected, n wraps over the selected list, which needs at least one entry because
        /// it is the modulo divisor. Otherwise n wraps over the unselected count and the loop
        /// returns the n-th clone whose outline is not active. Example: 5 clones, 2 selected and n
        /// 4 give NBMiss 3 and n 1, which is the second unselected clone.
        /// </summary>
        public GameObject FindGameObject(int n, bool _IsSelected)
        {
            int Answer = CountAnswer();
            int Total = m_LGameObject.Count;
            int incr = 0;

            if (_IsSelected)
            {
                n = n % Answer;
                return m_LActivGameObject[n];
            }

            int NBMiss = Total - Answer;
            // With every clone selected there is nothing to skip, so the first clone is returned.
            if (NBMiss == 0) return m_LGameObject[0];
            n = n % NBMiss;

            for (int i = 0; i < m_LGameObject.Count; ++i)
            {
                // Relies on each outline's IsActiv agreeing with membership in m_LActivGameObject.
                if (m_LGameObject[i].GetComponent<CountingShapeOutline>().IsActiv() == _IsSelected)
                {
                    if (incr == n) return m_LGameObject[i];
                    incr++;
                }
            }

            return m_LGameObject[0];
        }
    }
}
