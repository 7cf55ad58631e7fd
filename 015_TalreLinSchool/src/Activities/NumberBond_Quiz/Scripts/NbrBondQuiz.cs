/*
 * Runs a number-bond quiz round. ComputeConfig picks a random whole and a split, builds a bond
 * tool that shows them, and can fill three equations from the same numbers. It then blanks the
 * slots the config flags and enables only their colliders. m_DQuiz maps every slot to the values
 * it accepts. A drop on a slot raises TestBSQ, which queues a win or wrong animation and then
 * TestQuiz; when every slot is right, TestQuiz locks them, shows the next button and swaps in a
 * numbers-style bond tool with the same values. StartInternal wires the keyboard's number tokens
 * so that pressing or dragging one draws guide lines to the left and right slots, and those lines
 * read the slot references ComputeConfig sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.NumberBond_Sandbox.Scripts;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.NumberBond_Quiz.Scripts
{

    public class NbrBondQuiz : ActivityQuizController<NumberBondQuizConfig>
    {
        public BondToolBase       m_BdTool;
        public Clavier            m_Clavier;
        public GameObject         m_RootEqt;
        public EqtDsp             m_EqtLeft;
        public EqtDsp             m_EqtMiddle;
        public EqtDsp             m_EqtRight;
        
        [Inject] IColorBundle m_ColBk;

        [SerializeField] private BondToolBase        m_BondToolLine;
        [SerializeField] private BondToolBase        m_BondToolNums;
        [SerializeField] private GameObject          m_ExplosionPrefab;
        [SerializeField] private GameObject          m_BtNext;
        [SerializeField] private BoxCollider         m_BoxPacker;
        private BondSpotQuiz                         m_SpotUp;
        private BondSpotQuiz                         m_SpotLeft;
        private BondSpotQuiz                         m_SpotRight;


        [SerializeField] private Material            dotedLine;
        [SerializeField] private Material            continuousLine;
        [SerializeField] private Material            hidenLine;
        /// <summary>
        /// World distance from a token to the left or right slot below which that slot's guide line
        /// turns solid and the other is hidden; ComputeConfig also sizes the slots' trigger spheres
        /// from it so the triggers meet at the same distance.
        /// </summary>
        [SerializeField] private float switchDistance;

        /// <summary>
        /// Accepted values per slot, rebuilt each round: a bond-tool slot accepts only its own
        /// value, an equation slot the one or two values FillEqt lists. Slots of a bond tool
        /// destroyed by TestQuiz stay as keys until the next ComputeConfig clears them.
        /// </summary>
        private Dictionary<BondSpotQuiz, List<int>> m_DQuiz = new Dictionary<BondSpotQuiz, List<int>>();
        
        
        protected override void StartInternal()
        {
            base.StartInternal();
            
            Vector3 scalePacker = m_BoxPacker.transform.localScale;
            // Orthographic size is half the visible height, so size * 2 * aspect is the visible
            // width, and the packer box is set to 80% of it. Example: size 5 and aspect 1.6 give a
            // width of 16 and a box 12.8 wide.
            scalePacker.x = Camera.main.orthographicSize * 2f * Camera.main.aspect;
            scalePacker.x *= 0.8f;
            m_BoxPacker.transform.localScale = scalePacker;

            // Each keyboard token gets a trigger sphere of radius 0.5 local units in place of its
            // box collider, and ComputeConfig sizes the slot spheres against that radius.
            TouchClone[] dummys = m_Clavier.GetComponentsInChildren<TouchClone>();

            for (int i = 0; i < dummys.Length; i++)
            {
                 TouchClone dummy = dummys[i];
                TouchClone encapsulatedTouchClone = dummy;
                Destroy(encapsulatedTouchClone.GetComponent<BoxCollider>());
                SphereCollider sphereCollider = encapsulatedTouchClone.gameObject.AddComponent<SphereCollider>();
                sphereCollider.radius = 0.5f;
                sphereCollider.isTrigger = true;
                // When a drag makes a clone, the key's own feedback stops and the key shrinks to
                // zero until the clone is released, so only the clone and its lines show. The
                // clone's lines run on its ValuableContainer, so they stop when that object is
                // destroyed or disabled.
                dummy.m_EvtCloned.AddListener((clone) =>
                {
                    encapsulatedTouchClone.StopAllCoroutines();
                    DestroyDottedLinesFeedback(encapsulatedTouchClone.transform);
                    DestroyDottedLinesFeedback(clone.transform);
                    // Local scale is set to the key's world scale, which matches the key's size
                    // when the clone's parent has unit scale.
                    clone.transform.localScale = encapsulatedTouchClone.transform.lossyScale;
                    encapsulatedTouchClone.transform.localScale = Vector3.zero;
                    clone.GetComponentRecu<Touchable>().m_TouchUp += () =>
                    {
                        encapsulatedTouchClone.transform.localScale = Vector3.one;
                    };
                    clone.GetComponent<ValuableContainer>().StartCoroutine(Feedback_Coroutine(clone));
                });

                // A press without a drag shows the lines for only 0.3 seconds.
                dummy.GetComponent<Touchable>().m_TouchDown += () =>
                {
                    StartCoroutine(FeedbackTimed_Coroutine(dummy.gameObject));
                };
            }
        }
        
        /// <summary>
        /// Stops any earlier line feedback on the key's TouchClone, runs Feedback_Coroutine there
        /// for 0.3 seconds, then stops it and removes its lines.
        /// </summary>
        private IEnumerator FeedbackTimed_Coroutine(GameObject touched)
        {
            touched.GetComponent<TouchClone>().StopAllCoroutines();
            DestroyDottedLinesFeedback(touched.transform);
            Coroutine parallelCoroutine = touched.GetComponent<TouchClone>().StartCoroutine(Feedback_Coroutine(touched));
            yield return new WaitForSeconds(0.3f);
            touched.GetComponent<TouchClone>().StopCoroutine(parallelCoroutine);
            DestroyDottedLinesFeedback(touched.transform);
        }

        /// <summary>
        /// Called before and after each Feedback_Coroutine run to remove the line objects that run
        /// parents under the given transform.
        /// </summary>
        private void DestroyDottedLinesFeedback(Transform circleTransform)
        {
            circleTransform.DestroyChildren(1);
        }

        /// <summary>
        /// Draws two lines from the token to the left and right slots and updates them every frame
        /// until stopped from outside, because it never ends on its own. A line scrolls its dotted
        /// texture while the token is farther than switchDistance from its slot. Once the token is
        /// closer, that line turns solid and the other is hidden, and moving back out makes both
        /// dotted again. The slot positions are read once, at the start.
        /// </summary>
        private IEnumerator Feedback_Coroutine(GameObject clone)
        {
            GameObject dottedLineLeft = new GameObject("FeedbackLeft");
            dottedLineLeft.transform.SetParent(clone.transform);
            // At local position zero the line object sits on the token, so its transform.position
            // gives the token's current position each frame.
            dottedLineLeft.transform.localPosition = Vector3.zero;

            LineRenderer lineRendererLeft = dottedLineLeft.AddComponent<LineRenderer>();

            Vector3 targetPosLeft = m_SpotLeft.transform.position;
            // The end point moves one unit along z. The distance tests use Vector2.Distance, which
            // drops z, so this offset does not change when a line switches.
            targetPosLeft.z += 1;
            lineRendererLeft.SetPositions(new []
            {
                clone.transform.position,
                targetPosLeft
            });

            GameObject dottedLineRight = new GameObject("FeedbackRight");
            dottedLineRight.transform.SetParent(clone.transform);
            dottedLineRight.transform.localPosition = Vector3.zero;

            LineRenderer lineRendererRight = dottedLineRight.AddComponent<LineRenderer>();

            Vector3 targetPosRight = m_SpotRight.transform.position;
            targetPosRight.z += 1;
            lineRendererRight.SetPositions(new []
            {
                clone.transform.position, 
                targetPosRight
            });
            
            lineRendererLeft.material = dotedLine;
            lineRendererRight.material = dotedLine;

            bool isLineRendererLeftDoted = true;
            bool isLineRendererRightDoted = true;

            while(true)
            {
                // The start point is reset every frame so the line follows the dragged token.
                lineRendererLeft.SetPosition(0, lineRendererLeft.transform.position);
                if (isLineRendererLeftDoted)
                {
                    Vector2 texOffset = lineRendererLeft.material.mainTextureOffset;
                    // Lowering the offset by elapsed time moves the dashes one UV unit per second.
                    texOffset.x -= Time.deltaTime;
                    lineRendererLeft.material.mainTextureOffset = texOffset;
                    // Example: with switchDistance 1.5 and the token 1.2 units from the left slot
                    // in x and y, the left line goes solid and the right one is hidden.
                    if (UnityEngine.Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) < switchDistance)
                    {
                        lineRendererLeft.material = continuousLine;
                        lineRendererRight.material = hidenLine;
                        isLineRendererLeftDoted = false;
                    }
                }
                else
                {
                    // Leaving the slot's range restores the dotted material on both lines, undoing
                    // the hidden material set on the other line.
                    if (UnityEngine.Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) > switchDistance)
                    {
                        lineRendererLeft.material = dotedLine;
                        lineRendererRight.material = dotedLine;
                        isLineRendererLeftDoted = true;
                    }
                }

                // The right line follows the same rules; when both slots are in range, the test
                // that runs later in the frame decides the materials.
                lineRendererRight.SetPosition(0, lineRendererRight.transform.position);
                if (isLineRendererRightDoted)
                {
                    Vector2 texOffset = lineRendererRight.material.mainTextureOffset;
                    texOffset.x -= Time.deltaTime;
                    lineRendererRight.material.mainTextureOffset = texOffset;
                    if (UnityEngine.Vector2.Distance(lineRendererRight.GetPosition(1), lineRendererRight.transform.position) < switchDistance)
                    {
                        lineRendererRight.material = continuousLine;
                        lineRendererLeft.material = hidenLine;
                        isLineRendererRightDoted = false;
                    }
                }
                else
                {
                    if (UnityEngine.Vector2.Distance(lineRendererRight.GetPosition(1), lineRendererRight.transform.position) > switchDistance)
                    {
                        lineRendererRight.material = dotedLine;
                        lineRendererLeft.material = dotedLine;
                        isLineRendererRightDoted = true;
                    }
                }
                yield return null;
            }
        }

        public override void ComputeConfig(NumberBondQuizConfig config)
        {
            base.ComputeConfig(config);

            m_BtNext.SetActive(false);
            // The next button starts hidden and at zero scale so ActAppearNext can grow it from
            // nothing.
            m_BtNext.transform.localScale = Vector3.zero;
            //Clear
            foreach (var spot in m_DQuiz.Keys)
            {
                // Keys can belong to a bond tool that TestQuiz already destroyed; Unity's == null
                // is true for destroyed objects, so those are skipped.
                if (spot != null) spot.Reset();
            }
            
            m_DQuiz.Clear();

            m_RootEqt.SetActive(config.DspEqts);

            if(m_BdTool != null)
            {
                m_BdTool.Reset();
                Destroy(m_BdTool.gameObject);
            }
            // The prefab name comes from config.NumsPrefab split by the base's separators. "Line"
            // selects the line tool and any other value the numbers tool, and a BondTools receives
            // the name itself.
            string numbersPrefab = AppUtils.GetElt(AppUtils.SplitText(config.NumsPrefab, separators));

            if (numbersPrefab == "Line")
            {
                m_BdTool = instantiator.InstantiatePrefabForComponent<BondToolBase>(m_BondToolLine);
            }
            else
            {
                m_BdTool = instantiator.InstantiatePrefabForComponent<BondToolBase>(m_BondToolNums);
            }
            
            if (m_BdTool is BondTools)
                ((BondTools) m_BdTool).m_NumsPrefab = numbersPrefab;


            // Slot references come from the new tool's left, right and up texts; the guide lines
            // and the trigger sizing below rely on them.
            m_SpotLeft = m_BdTool.TextLeft.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotRight = m_BdTool.TextRight.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotUp = m_BdTool.TextUp.gameObject.GetComponentRecu<BondSpotQuiz>();

            //Config
            int valOrigin = Random.Range(config.RangeMin, config.RangeMax+1);
            // Integer Random.Range excludes its max, hence RangeMax+1: RangeMin 5 and RangeMax 10
            // give a whole from 5 to 10, which sets both the keyboard range and the bond's top
            // value.
            m_Clavier.SetRange(valOrigin);
            m_BdTool.SetValue(valOrigin);

            // Float Random.Range includes both ends. The fraction times the whole is rounded, then
            // clamped so the cut is at least 1 and below the whole. Example: whole 10 and fraction
            // 0.34 give 3.4, rounded to 3; a fraction of 0.02 gives 0, which is clamped to 1.
            int cut = Mathf.RoundToInt(valOrigin * Random.Range(config.CutMin, config.CutMax));
            cut = Mathf.Clamp(cut, 1, valOrigin -1);
            
            m_BdTool.SetSubValue(cut);

            List<BondSpotQuiz> lspot = m_BdTool.gameObject.GetComponentsInChildren<BondSpotQuiz>().ToList();

            for (int i = 0; i < lspot.Count; i++)
            {
                // Each bond slot is filled with its own number first, and that number becomes the
                // only value it accepts.
                lspot[i].SelfFilled();

                List<int> lValue = new List<int>{lspot[i].Value};
                m_DQuiz.Add(lspot[i], lValue);
            }

            // Equation slots enter m_DQuiz only when equations are shown, so TestQuiz_LL checks
            // them only then.
            if (config.DspEqts)
            {
                int   valueUp     = m_BdTool.CurrentValue;
                int   valueLeft   = m_BdTool.ValueLeft;
                int   valueRight  = m_BdTool.ValueRight;

                FillEqt(valueLeft, valueRight, valueUp);
            }

            //Fill
            foreach (var spot in m_DQuiz.Keys)
            {
                // Every slot starts filled and closed to drops; the quiz flags below reopen only
                // the chosen ones.
                spot.SelfFilled();
                spot.gameObject.GetComponentRecu<Collider>().enabled = false;
            }
            
            //Quiz
            if(config.QUp) ResetQuiz(m_BdTool.TextUp);
            // Q1 flags act on m_EqtLeft, Q2 flags on m_EqtMiddle and Q3 flags on m_EqtRight, with
            // a rotated slot order: a V1 flag opens V3, a V2 flag opens V1 and a V3 flag opens V2.
            if(config.QLeft) ResetQuiz(m_BdTool.TextLeft);
            if(config.QRight) ResetQuiz(m_BdTool.TextRight);
            if(config.Q1V1) ResetQuiz(m_EqtLeft.V3);
            if(config.Q1V2) ResetQuiz(m_EqtLeft.V1);
            if(config.Q1V3) ResetQuiz(m_EqtLeft.V2);
            if(config.Q2V1) ResetQuiz(m_EqtMiddle.V3);
            if(config.Q2V2) ResetQuiz(m_EqtMiddle.V1);
            if(config.Q2V3) ResetQuiz(m_EqtMiddle.V2);
            if(config.Q3V1) ResetQuiz(m_EqtRight.V3);
            if(config.Q3V2) ResetQuiz(m_EqtRight.V1);
            if(config.Q3V3) ResetQuiz(m_EqtRight.V2);

            foreach (var bsq in m_DQuiz.Keys)
            {
                // Removing before adding keeps a single handler on slots that live across rounds,
                // such as the equation slots, which are not destroyed with the bond tool.
                bsq.m_OnValueDropedBSQ -= TestBSQ;
                bsq.m_OnValueDropedBSQ += TestBSQ;
            }

            //Display
            m_BdTool.gameObject.DestroyAll<GUIAnchor>(true);

            // Fits the new bond tool inside the box sized in StartInternal.
            new Packer(m_BoxPacker).Pack_LL(m_BdTool.gameObject);

            #region Feedback for numberbond
            // Only the first keyboard token's world scale is used, so the radius below assumes
            // every token has that size.
            var touchClone = m_Clavier.GetComponentInChildren<TouchClone>().transform;
            
            GameObject leftTriggerObject = m_SpotLeft.GetComponentInChildren<BoxCollider>().gameObject;
            Destroy(leftTriggerObject.GetComponent<BoxCollider>());
            var leftTriggerCollider = leftTriggerObject.AddComponent<SphereCollider>();
            // Destroy takes effect only at the end of the frame, so the box collider is still
            // found here and the new sphere copies its enabled state.
            leftTriggerCollider.enabled = leftTriggerObject.GetComponent<BoxCollider>().enabled;
            // Sphere radius is in local units, hence the division by the slot's world scale. Half
            // the token's world scale is the token sphere's world radius, so the two triggers
            // touch when their centres are switchDistance apart. Example: switchDistance 2, token
            // scale 1 and slot scale 0.5 give (2 - 0.5) / 0.5 = 3 local, or 1.5 world, and 1.5
            // plus 0.5 for the token makes 2.
            leftTriggerCollider.radius = (switchDistance - touchClone.lossyScale.x * 0.5f) / leftTriggerObject.transform.lossyScale.x;

            GameObject rightTriggerObject = m_SpotRight.GetComponentInChildren<BoxCollider>().gameObject;
            Destroy(rightTriggerObject.GetComponent<BoxCollider>());
            var rightTriggerCollider = rightTriggerObject.AddComponent<SphereCollider>();
            rightTriggerCollider.enabled = rightTriggerObject.GetComponent<BoxCollider>().enabled;
            rightTriggerCollider.radius = (switchDistance - touchClone.lossyScale.x * 0.5f) / rightTriggerObject.transform.lossyScale.x;
            #endregion
        }

        /// <summary>
        /// Clears the slot and enables its collider so a value can be dropped on it; the
        /// BondSpotQuiz must sit on the text's own object.
        /// </summary>
        private void ResetQuiz(TextMesh _txt)
        {
            _txt.GetComponent<BondSpotQuiz>().Reset();
            _txt.gameObject.GetComponentRecu<Collider>().enabled = true;
        }

        /// <summary>
        /// Takes the left part, right part and whole, writes them into the three equations in
        /// different orders and records what each slot accepts. Each number is coloured through the
        /// colour bundle, with black passed as the fallback. Example: parts 3 and 7 with whole 10
        /// show 3, 7, 10 on the left, 10, 7, 3 in the middle and 10, 3, 7 on the right.
        /// Dictionary.Add throws on a repeated key, so m_DQuiz must be cleared first, as
        /// ComputeConfig does.
        /// </summary>
        private void FillEqt(int _V1, int _V2, int _V3)
        {
            m_EqtLeft.SetV1(_V1.ToString(), m_ColBk.GetColor(_V1.ToString(), Color.black));
            m_EqtLeft.SetV2(_V2.ToString(), m_ColBk.GetColor(_V2.ToString(), Color.black));
            m_EqtLeft.SetV3(_V3.ToString(), m_ColBk.GetColor(_V3.ToString(), Color.black));
            // The left equation's first two slots each accept either part, so the parts can go in
            // either order; every other slot accepts one value.
            m_DQuiz.Add(m_EqtLeft.V1.GetComponent<BondSpotQuiz>(), new List<int> {_V1, _V2});
            m_DQuiz.Add(m_EqtLeft.V2.GetComponent<BondSpotQuiz>(), new List<int> {_V1, _V2});
            m_DQuiz.Add(m_EqtLeft.V3.GetComponent<BondSpotQuiz>(), new List<int> {_V3});

            m_EqtMiddle.SetV1(_V3.ToString(), m_ColBk.GetColor(_V3.ToString(), Color.black));
            m_EqtMiddle.SetV2(_V2.ToString(), m_ColBk.GetColor(_V2.ToString(), Color.black));
            m_EqtMiddle.SetV3(_V1.ToString(), m_ColBk.GetColor(_V1.ToString(), Color.black));
            m_DQuiz.Add(m_EqtMiddle.V1.GetComponent<BondSpotQuiz>(), new List<int> {_V3});
            m_DQuiz.Add(m_EqtMiddle.V2.GetComponent<BondSpotQuiz>(), new List<int> {_V2});
            m_DQuiz.Add(m_EqtMiddle.V3.GetComponent<BondSpotQuiz>(), new List<int> {_V1});

            m_EqtRight.SetV1(_V3.ToString(), m_ColBk.GetColor(_V3.ToString(), Color.black));
            m_EqtRight.SetV2(_V1.ToString(), m_ColBk.GetColor(_V1.ToString(), Color.black));
            m_EqtRight.SetV3(_V2.ToString(), m_ColBk.GetColor(_V2.ToString(), Color.black));
            m_DQuiz.Add(m_EqtRight.V1.GetComponent<BondSpotQuiz>(), new List<int> {_V3});
            m_DQuiz.Add(m_EqtRight.V2.GetComponent<BondSpotQuiz>(), new List<int> {_V1});
            m_DQuiz.Add(m_EqtRight.V3.GetComponent<BondSpotQuiz>(), new List<int> {_V2});
            
            m_EqtRight.SetFilled();
            m_EqtLeft.SetFilled();
            m_EqtMiddle.SetFilled();
        }

        /// <summary>
        /// Drop handler: checks the dropped value against the slot's accepted list, queues the win
        /// or wrong animation, waits half a second and then runs TestQuiz, all as one series so
        /// they play in order. The dictionary indexer throws for a slot that is not a key of
        /// m_DQuiz.
        /// </summary>
        private void TestBSQ(BondSpotQuiz _bsq)
        {
            ActionSerie actS = new ActionSerie();

            if (!m_DQuiz[_bsq].Contains(_bsq.Value))
            {
                actS.AddAction(ActWrong(_bsq));
            }
            else
            {
                actS.AddAction(ActWin(_bsq));
            }

            actS.AddAction(new ActionWait(0.5f));
            actS.AddAction(TestQuiz);

            actionManager.Add(actS);
        }

        /// <summary>
        /// Grows the next button from zero to full size over 0.5 seconds with an overshooting ease.
        /// </summary>
        private ActionSerie ActAppearNext()
        {
            ActionSerie actS = new ActionSerie();

            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(Ease.BackOut, Vector3.zero, Vector3.one, 0.5f);
            ActIntScl.m_UpdateValue += () => { m_BtNext.transform.localScale = ActIntScl.GetValue();};
            actS.AddAction(ActIntScl);

            return actS;
        }

        /// <summary>
        /// Scales the slot to twice its size in 0.5 s, then spawns the explosion, plays a sound and
        /// resets the slot so the wrong value is removed. It then shrinks the slot back in 0.35 s
        /// and finally calls WrongAnswer.
        /// </summary>
        private ActionBase ActWrong(BondSpotQuiz _bsq)
        {
            ActionSerie actS = new ActionSerie();

            //Pop
            ActionInterpolateVec3 ActIntV3 = new ActionInterpolateVec3(Ease.BackOut, Vector3.one,
                Vector3.one * 2f, 0.5f);
            ActIntV3.m_UpdateValue += () => { _bsq.transform.localScale = ActIntV3.GetValue(); };
            //Explode
            ActionDelegate actP = new ActionDelegate();
            actP.StartActionEvent += () =>
            {
                Instantiate(m_ExplosionPrefab, _bsq.transform.position, m_ExplosionPrefab.transform.rotation);
                SoundMgr.PlaySoundOnCam("Sounds/puuu");
                _bsq.Reset();
            };
            //Revive
            ActionInterpolateVec3 ActIntV3Exp = new ActionInterpolateVec3(Ease.ExpoOut, Vector3.one * 2f,
                Vector3.one, 0.35f);
            ActIntV3Exp.m_UpdateValue += () => { _bsq.transform.localScale = ActIntV3Exp.GetValue(); };

            actS.AddAction(ActIntV3);
            actS.AddAction(actP);
            actS.AddAction(ActIntV3Exp);
            actS.AddAction(WrongAnswer);

            return actS;
        }

        /// <summary>
        /// Same grow and shrink as ActWrong, with the victory sound in between; the slot keeps its
        /// value. The null checks skip scaling once the slot's object has been destroyed.
        /// </summary>
        private ActionBase ActWin(BondSpotQuiz _bsq)
        {
            ActionSerie actS = new ActionSerie();

            //Appear
            ActionInterpolateVec3 ActIntV3 = new ActionInterpolateVec3(Ease.BackOut, Vector3.one,
                Vector3.one * 2f, 0.5f);
            ActIntV3.m_UpdateValue += () => { if(_bsq != null) _bsq.transform.localScale = ActIntV3.GetValue(); };
            actS.AddAction(ActIntV3);
            //Feedback Sound
            ActionDelegate actP = new ActionDelegate();
            actP.StartActionEvent += () => { SoundMgr.PlaySoundOnCam("Sounds/victory"); };
            actS.AddAction(actP);
            //Success
            ActionInterpolateVec3 ActIntV3Exp = new ActionInterpolateVec3(Ease.ExpoOut, Vector3.one * 2f,
                Vector3.one, 0.35f);
            ActIntV3Exp.m_UpdateValue += () => { if(_bsq != null) _bsq.transform.localScale = ActIntV3Exp.GetValue(); };
            actS.AddAction(ActIntV3Exp);

            return actS;
        }

        /// <summary>
        /// Runs after every drop. When TestQuiz_LL passes, all slots are locked filled, the next
        /// button appears, and the bond tool is replaced by a numbers tool named "NumsModelBond"
        /// with the same parts. Example: parts 3 and 7 rebuild as whole 10 with sub value 3.
        /// </summary>
        public void TestQuiz()
        {
            if (TestQuiz_LL())
            {
                //Filled_LL
                foreach (var spot in m_DQuiz.Keys)
                {
                    spot.SelfFilled();
                    spot.gameObject.GetComponentRecu<Collider>().enabled = false;
                }

                //Next
                m_BtNext.transform.localScale = Vector3.zero;
                m_BtNext.SetActive(true);
                actionManager.Add(ActAppearNext());

                //NextQuiz
                int val1 = m_BdTool.ValueLeft;
                int val2 = m_BdTool.ValueRight;
            
                Destroy(m_BdTool.gameObject);
                m_BdTool = instantiator.InstantiatePrefabForComponent<BondToolBase>(m_BondToolNums);
                if(m_BdTool is BondTools)
                    ((BondTools)m_BdTool).m_NumsPrefab = "NumsModelBond";
            
                m_BdTool.SetValue(val1 + val2);
                m_BdTool.SetSubValue(val1);

                new Packer(m_BoxPacker).Pack_LL(m_BdTool.gameObject);
            }
        }

        public void Next()
        {
            m_BtNext.gameObject.SetActive(false);
            progressionController.AddStep(m_NextStep, true);
        }

        /// <summary>
        /// True only when every slot is filled, each slot's value is among its accepted values and,
        /// while the equation root is active in the hierarchy, each equation's IsRight passes. An
        /// empty m_DQuiz passes because nothing is there to reject it.
        /// </summary>
        private bool TestQuiz_LL()
        {
            bool isRight = false;

            if (AllFilled())
            {
                isRight = true;
                foreach (var spot in m_DQuiz.Keys)
                {
                    if (!m_DQuiz[spot].Contains(spot.Value))
                    {
                        isRight = false;
                        break;
                    }
                }

                // activeInHierarchy is also false when a parent is inactive, so the equations are
                // checked only while they are actually shown.
                if (isRight && m_RootEqt.activeInHierarchy)
                {
                    isRight &= m_EqtLeft.IsRight();
                    isRight &= m_EqtMiddle.IsRight();
                    isRight &= m_EqtRight.IsRight();
                }
            }

            return isRight;
        }

        /// <summary>
        /// True unless some slot is not filled; the loop stops at the first empty slot, and an
        /// empty map gives true.
        /// </summary>
        private bool AllFilled()
        {
            bool allFilled = true;

            foreach (var spot in m_DQuiz.Keys)
            {
                if (!spot.IsFilled)
                {
                    allFilled = false;
                    break;
                }
            }

            return allFilled;
        }
    }
}
