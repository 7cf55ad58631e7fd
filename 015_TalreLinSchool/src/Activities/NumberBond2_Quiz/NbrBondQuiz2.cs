/*
 * Runs a number-bond quiz. A whole is split into left and right parts, and the player drags number
 * clones from a keypad onto the left and right spots. ComputeConfig picks the values, builds a
 * fresh bond tool and sizes it to the camera. While a clone is dragged, animated lines guide it to
 * the spots. TestResult fires once both spots are filled: it either shows the three matching
 * equations or places the wrong answers below the bond. EventHideEquation works only after a
 * correct answer, because it needs the duplicates that answer creates.
 */
using TalreLin.School.Activities.NumberBond_Quiz.Scripts;
using TalreLin.School.Activities.NumberBond_Sandbox.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NumberBond2_Quiz {
    public class NbrBondQuiz2 : ActivityQuizController<NumberBond2QuizConfig> {
        public BondTools m_BdToolPrefab;
        private BondTools m_BdTool;
        public BondSpotQuiz m_SpotUp;
        public BondSpotQuiz m_SpotLeft;
        public BondSpotQuiz m_SpotRight;

        [SerializeField] private BoxCollider m_BoxPacker;
        [SerializeField] private Clavier m_Clavier;
        [SerializeField] private TalreLin.School.Core.Tools.OldScanner.Scanner m_Scanner;
        [SerializeField] private Nums m_NumsPrefab;
        [SerializeField] private GameObject m_RootVerif;

        /// <summary>
        /// Supplies per-number colours for ComputeEqtColorized; falls back to black when a number
        /// has no colour.
        /// </summary>
        [Inject] private IColorBundle m_ColBk;

        private Nums m_NoomUp;
        private Nums m_NoomLeft;
        private Nums m_NoomRight;

        [SerializeField] private TextMesh m_Eqt;
        [SerializeField] private TextMesh m_Eqt1;
        [SerializeField] private TextMesh m_Eqt2;

        [SerializeField] private GameObject m_BTReset;
        [SerializeField] private GameObject m_BTNext;

        /// <summary>
        /// Whole and parts stay -1 until ComputeConfig sets them; m_ValueR is always m_CurrentValue
        /// - m_ValueL.
        /// </summary>
        private int m_CurrentValue = -1;
        private int m_ValueL = -1;
        private int m_ValueR = -1;

        private bool m_ModeEqt = true;
        private bool m_ShowSubtraction = true;

        [SerializeField]
        private Material dotedLine;
        [SerializeField]
        private Material continuousLine;
        [SerializeField]
        private Material hidenLine;
        /// <summary>
        /// World distance at which a dragged clone counts as near a spot: its line turns solid and
        /// the other line is hidden. ComputeConfig also uses it to size the spot triggers.
        /// </summary>
        [SerializeField]
        private float switchDistance;

        protected override void StartInternal() {
            InitClavier();

            base.StartInternal();

            // The packing box spans 80% of the camera width; with orthographic size 5 and aspect
            // 16/9, that is 0.8 * 17.78 ≈ 14.22.
            Vector3 packerScale = m_BoxPacker.transform.localScale;
            packerScale.x = Camera.main.orthographicSize * 2 * Camera.main.aspect;
            packerScale.x *= 0.8f;
            m_BoxPacker.transform.localScale = packerScale;
        }

        /// <summary>
        /// Swaps each keypad key's box collider for a trigger sphere of local radius 0.5, so the
        /// key's radius is half its width.
        /// </summary>
        private void InitClavier() {
            foreach (TouchClone touchClone in m_Clavier.GetComponentsInChildren<TouchClone>()) {
                // A local copy gives every lambda its own key.
                var encapsulatedTouchClone = touchClone;
                Destroy(encapsulatedTouchClone.GetComponent<BoxCollider>());
                var sphereCollider = encapsulatedTouchClone.gameObject.AddComponent<SphereCollider>();
                sphereCollider.radius = 0.5f;
                sphereCollider.isTrigger = true;

                // When a key spawns a clone, the key's timed feedback stops and its lines are
                // removed. The key shrinks to zero so only the clone is seen. The clone's release
                // restores the key, and the clone gets its own guide lines.
                touchClone.m_EvtCloned.AddListener(
                    clone => {
                        encapsulatedTouchClone.StopAllCoroutines();
                        DestroyDottedLinesFeedback(encapsulatedTouchClone.transform);
                        DestroyDottedLinesFeedback(clone.transform);

                        // The clone is unparented from the key's scale chain, so it copies the
                        // key's world scale to look the same size.
                        clone.transform.localScale = encapsulatedTouchClone.transform.lossyScale;
                        encapsulatedTouchClone.transform.localScale = Vector3.zero;
                        clone.GetComponentRecu<Touchable>().m_TouchUp += () => { encapsulatedTouchClone.transform.localScale = Vector3.one; };

                        clone.GetComponent<ValuableContainer>().StartCoroutine(Feedback_Coroutine(clone));
                    });
                
                // Pressing a key restarts a short preview of the guide lines; stopping first keeps
                // previews from stacking.
                touchClone.GetComponent<Touchable>().m_TouchDown += () =>
                {
                    encapsulatedTouchClone.StopAllCoroutines();
                    encapsulatedTouchClone.StartCoroutine(FeedbackTimed_Coroutine(touchClone.gameObject));
                };
            }
        }

        /// <summary>
        /// Shows the guide lines for 0.3 s, then removes them; any lines left from earlier are
        /// cleared first.
        /// </summary>
        private IEnumerator FeedbackTimed_Coroutine(GameObject touched)
        {
            DestroyDottedLinesFeedback(touched.transform);

            touched.GetComponent<TouchClone>().StartCoroutine(Feedback_Coroutine(touched));

            yield return new WaitForSeconds(0.3f);

            DestroyDottedLinesFeedback(touched.transform);
        }

        private void DestroyDottedLinesFeedback(Transform circleTransform)
        {
            circleTransform.DestroyChildren(1);
        }

        /// <summary>
        /// Draws two lines from the clone to the left and right spots, then updates them every
        /// frame until the host object is destroyed or its coroutines are stopped.
        /// </summary>
        private IEnumerator Feedback_Coroutine(GameObject clone) {
            // dotted lines toward the spot
            GameObject feedbackLeft = new GameObject("FeedbackLeft");
            feedbackLeft.transform.SetParent(clone.transform);
            feedbackLeft.transform.localPosition = Vector3.zero;
            LineRenderer lineRendererLeft = feedbackLeft.AddComponent<LineRenderer>();
            Vector3 spotLeftPos = m_SpotLeft.transform.position;
            // Raising z by one puts the line end behind the spot along the view axis.
            spotLeftPos.z += 1;
            lineRendererLeft.SetPositions(new Vector3[] { clone.transform.position, spotLeftPos });

            GameObject feedbackRight = new GameObject("FeedbackRight");
            feedbackRight.transform.SetParent(clone.transform);
            feedbackRight.transform.localPosition = Vector3.zero;
            LineRenderer lineRendererRight = feedbackRight.AddComponent<LineRenderer>();
            Vector3 spotRightPos = m_SpotRight.transform.position;
            spotRightPos.z += 1;
            lineRendererRight.SetPositions(new Vector3[] { clone.transform.position, spotRightPos });


            lineRendererLeft.material = dotedLine;
            lineRendererRight.material = dotedLine;
            bool isLineRendererLeftDoted = true;
            bool isLineRendererRightDoted = true;

            while (true)
            {
                // Line objects sit at the clone's origin, so their position follows the drag.
                lineRendererLeft.SetPosition(0, lineRendererLeft.transform.position);
                Vector2 texOffset;
                if (isLineRendererLeftDoted)
                {
                    texOffset = lineRendererLeft.material.mainTextureOffset;
                    // Scrolling the texture offset by deltaTime animates the dots toward the spot.
                    texOffset.x -= Time.deltaTime;
                    lineRendererLeft.material.mainTextureOffset = texOffset;

                    // Distance is measured in 2D, ignoring the z shift of the end point. Near the
                    // left spot, the left line becomes solid and the right line is hidden.
                    if (Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) < switchDistance)
                    {
						lineRendererLeft.material = continuousLine;
						lineRendererRight.material = hidenLine;
						isLineRendererLeftDoted = false;
                    }
                }
                else
                {
                    // Leaving the range restores both lines to dotted, undoing the hidden state of
                    // the other line.
                    if (Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) > switchDistance)
                    {
                        lineRendererLeft.material = dotedLine;
                        lineRendererRight.material = dotedLine;
                        isLineRendererLeftDoted = true;
                    }
                }
                
                lineRendererRight.SetPosition(0, lineRendererRight.transform.position);
                if (isLineRendererRightDoted)
                {
                    texOffset = lineRendererRight.material.mainTextureOffset;
                    texOffset.x -= Time.deltaTime;
                    lineRendererRight.material.mainTextureOffset = texOffset;

                    if (Vector2.Distance(lineRendererRight.GetPosition(1), lineRendererRight.transform.position) < switchDistance)
                    {
						lineRendererRight.material = continuousLine;
						lineRendererLeft.material = hidenLine;
						isLineRendererRightDoted = false;
                    }
                }
                else
                {
                    if (Vector2.Distance(lineRendererRight.GetPosition(1), lineRendererRight.transform.position) > switchDistance)
                    {
						lineRendererRight.material = dotedLine;
						lineRendererLeft.material = dotedLine;
						isLineRendererRightDoted = true;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Order matters here: the old bond tool is reset and destroyed before a new one is built.
        /// The spots are then taken from the new tool and rewired, and scaling is applied before
        /// packing.
        /// </summary>
        public override void ComputeConfig(NumberBond2QuizConfig config) {
            base.ComputeConfig(config);

            // Clears any duplicated numbers left from the last attempt.
            m_RootVerif.ClearAllChild();

            m_Clavier.gameObject.SetActive(true);
            m_Scanner.transform.localPosition = new Vector3(0, 0, -5);
            m_Scanner.SetSize(new Vector2(1f, 1f));

            m_Eqt.transform.parent.gameObject.SetActive(false);
            m_Eqt1.transform.parent.gameObject.SetActive(false);
            m_Eqt2.transform.parent.gameObject.SetActive(false);

            m_ModeEqt = config.Mode;
            m_ShowSubtraction = config.ShowSubtraction;

            if (m_BdTool != null) {
                m_BdTool.Reset();
                Destroy(m_BdTool.gameObject);
            }
            m_BdTool = instantiator.InstantiatePrefabForComponent<BondTools>(m_BdToolPrefab);
            m_BdTool.m_PlusScl = 0;
            m_BdTool.m_NumbersAreIncolor = false;


            if (config.Value != -1) {
                m_CurrentValue = config.Value;
            }
            else {
                // The integer Random.Range excludes the maximum, so the defaults 2..10 give a
                // whole from 2 to 9.
                m_CurrentValue = UnityEngine.Random.Range(config.RValueMin, config.RValueMax);
            }
            m_BdTool.SetValue(m_CurrentValue);

            if (config.ValueL != -1) {
                m_ValueL = config.ValueL;
            }
            else {
                // The split is a random fraction of the whole, clamped to 1..whole-1 and then
                // truncated. Example: whole 7 with fraction 0.5 gives 3.5, then 3, so the right
                // part is 4.
                m_ValueL = (int)Mathf.Clamp(UnityEngine.Random.Range(config.RValueCutMin, config.RValueCutMax) * ((float)m_CurrentValue), 1, m_CurrentValue - 1);
            }
            m_ValueR = m_CurrentValue - m_ValueL;
            m_BdTool.SetSubValue(m_ValueL);

            // These replace any spots set in the inspector with the spots of the newly built tool.
            m_SpotLeft = m_BdTool.TextLeft.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotRight = m_BdTool.TextRight.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotUp = m_BdTool.TextUp.gameObject.GetComponentRecu<BondSpotQuiz>();

            Transform clavierClone = m_Clavier.GetComponentInChildren<TouchClone>().transform;

            // left
            GameObject goL = m_SpotLeft.GetComponentInChildren<BoxCollider>().gameObject;
            Destroy(goL.GetComponent<BoxCollider>());
            SphereCollider sphereLeft = goL.AddComponent<SphereCollider>();
			// The radius is switchDistance minus the clone's half width. A clone's trigger
			// therefore first touches this sphere when its centre is switchDistance away, the same
			// point where its line turns solid. The radius is divided by the object's scale to get
			// local units.
			sphereLeft.radius = (switchDistance - clavierClone.lossyScale.x * 0.5f) / goL.transform.lossyScale.x;

			// right
			GameObject goR = m_SpotRight.GetComponentInChildren<BoxCollider>().gameObject;
            Destroy(goR.GetComponent<BoxCollider>());
            SphereCollider sphereRight = goR.AddComponent<SphereCollider>();
			sphereRight.radius = (switchDistance - clavierClone.lossyScale.x * 0.5f) / goR.transform.lossyScale.x;

            // The top spot shows the given whole and is locked, so only the two parts take input.
            m_SpotUp.m_BlockFilled = true;
            m_SpotUp.IsFilled = true;
            m_SpotUp.m_NumberIsInColor = false;

            m_SpotLeft.m_NumberIsInColor = false;
            m_SpotRight.m_NumberIsInColor = false;
            m_SpotLeft.Reset();
            m_SpotRight.Reset();
            // Both spots report to TestResult, which waits until both are filled.
            m_SpotLeft.m_OnFilled += TestResult;
            m_SpotRight.m_OnFilled += TestResult;

            // bond scale depending on value
            float scl = 1.6f;
            float extens = m_CurrentValue + 2;
            float camSz = Camera.main.orthographicSize * Camera.main.aspect;
            // The bond shrinks to fit its value, capped at 1.6. With camera half-width 8.89 and
            // whole 9, scl = 1.6 * 8.89 / 11 ≈ 1.29.
            scl = 1.6f * camSz / extens;
            scl = Mathf.Min(scl, 1.6f);

            m_BdTool.transform.localScale = new Vector3(scl, scl, 1);
            // The bond rises in step with its scale: y = 8 at full scale, about 6.46 at 1.29.
            Vector3 posicion = new Vector3(0, 8 * scl / 1.6f, 0);
            m_BdTool.transform.localPosition = posicion;
            // The radius was worked out before the tool was rescaled; dividing keeps its world
            // size.
            sphereLeft.radius /= scl;
            sphereRight.radius /= scl;

            Packer pack = new Packer(m_BoxPacker);
            pack.Pack_LL(m_BdTool.gameObject);

            // clavier
            int max = m_CurrentValue > config.RValueMax ? m_CurrentValue : config.RValueMax;
            int range = 20;
            if (max <= 10) {
                range = 10;
            }
            if (max <= 5) {
                range = 5;
            }
            m_Clavier.SetRange(range);
        }

        private bool TestResult_LL() {
            return (m_SpotLeft.Value == m_ValueL && m_SpotRight.Value == m_ValueR);
        }

        /// <summary>
        /// The number is first put under the same parent as the source, so that it copies its local
        /// placement. Moving it under m_RootVerif keeps the world position and lets ComputeConfig
        /// and Reset clear it.
        /// </summary>
        private Nums Duplicate(Nums _n, int _value) {
            Nums clone = instantiator.InstantiatePrefabForComponent<Nums>(m_NumsPrefab);
            clone.gameObject.DestroyAll<BoxCollider>(true);
            clone.SetValue(_value, 1000);
            clone.transform.parent = _n.transform.parent;
            clone.transform.localScale = _n.transform.localScale;
            clone.transform.localPosition = _n.transform.localPosition;
            clone.transform.rotation = _n.transform.rotation;
            clone.transform.parent = m_RootVerif.transform;

            return clone;
        }


        /// <summary>
        /// Acts only when both spots are filled; the keypad is hidden either way.
        /// </summary>
        private void TestResult() {
            if (m_SpotLeft.IsFilled && m_SpotRight.IsFilled) {
                m_Clavier.gameObject.SetActive(false);
                if (TestResult_LL()) {
                    m_NextStep = 1;
                    SoundMgr.PlaySoundOnCam("Sounds/victory", 0.5f, false);
                    m_BTNext.SetActive(true);

                    // On a correct answer, static copies replace the bond's numbers and ruler, so
                    // the duplicates can later be toggled by EventHideEquation.
                    m_NoomLeft = Duplicate(m_BdTool.NumsLeft, m_ValueL);
                    m_NoomRight = Duplicate(m_BdTool.NumsRight, m_ValueR);
                    m_NoomUp = Duplicate(m_BdTool.NumsUp, m_CurrentValue);
                    m_BdTool.NumsLeft.gameObject.SetActive(false);
                    m_BdTool.NumsRight.gameObject.SetActive(false);
                    m_BdTool.NumsUp.gameObject.SetActive(false);
                    m_BdTool.m_Reglette.SetActive(false);
                    Compute3Eqt(m_CurrentValue, m_ValueL, m_ValueR);
                }
                else {
                    m_BTReset.SetActive(true);
                    ErrorNotifier.Notify();
                    WrongAnswer();

                    Nums nL;
                    Vector3 pos;

                    nL = Duplicate(m_BdTool.NumsLeft, m_SpotLeft.Value);
                    pos = nL.transform.position;
                    // A wrong left value is shifted left by its error times the bond scale, and
                    // both wrong values drop one unit below. Expected 3, given 5 and scale 1.2
                    // gives a shift of 2.4.
                    pos.x -= (m_SpotLeft.Value - m_ValueL) * m_BdTool.transform.localScale.x;
                    pos.y -= m_BdTool.transform.localScale.y;
                    nL.transform.position = pos;

                    nL = Duplicate(m_BdTool.NumsRight, m_SpotRight.Value);
                    pos = nL.transform.position;
                    pos.y -= m_BdTool.transform.localScale.y;
                    nL.transform.position = pos;
                }
            }
        }

        /// <summary>
        /// For 7 = 3 + 4 this gives "3 + 4 = 7", "7 - 3 = 4" and "7 - 4 = 3". The last one is
        /// hidden when the parts are equal, because it would repeat the second.
        /// </summary>
        private void Compute3Eqt(int _u, int _l, int _r) {
            m_Eqt.text = _l + " + " + _r + " = " + _u;
            m_Eqt.transform.parent.gameObject.SetActive(true);

            m_Eqt1.text = _u + " - " + _l + " = " + _r;
            m_Eqt1.transform.parent.gameObject.SetActive(m_ShowSubtraction);

            m_Eqt2.text = _u + " - " + _r + " = " + _l;
            m_Eqt2.transform.parent.gameObject.SetActive(m_ShowSubtraction && _r != _l);
        }

        /// <summary>
        /// Wraps each number in a rich-text colour tag from the colour bundle. The mode flag puts
        /// the whole first or last.
        /// </summary>
        private void ComputeEqtColorized(int _u, int _l, int _r, bool _mode) {
            Color c;
            c = m_ColBk.GetColor(_u.ToString(), Color.black);
            string u = "<color=" + ToRGBHex(c) + ">" + _u + "</color>";
            c = m_ColBk.GetColor(_l.ToString(), Color.black);
            string l = "<color=" + ToRGBHex(c) + ">" + _l + "</color>";
            c = m_ColBk.GetColor(_r.ToString(), Color.black);
            string r = "<color=" + ToRGBHex(c) + ">" + _r + "</color>";

            if (_mode) {
                m_Eqt.text = u + " = " + l + " + " + r;
            }
            else {
                m_Eqt.text = l + " + " + r + " = " + u;
            }
        }

        /// <summary>
        /// When this is the chosen target, the number and its spot are toggled; otherwise both are
        /// forced visible, which restores any other hidden answer.
        /// </summary>
        public void ShowNoom(bool IsActiv, Nums _Nums, BondSpotQuiz _Spot) {
            if (IsActiv) {
                bool st = _Nums.gameObject.activeInHierarchy;
                _Nums.gameObject.SetActive(!st);
                _Spot.gameObject.SetActive(!st);
            }
            else {
                _Nums.gameObject.SetActive(true);
                _Spot.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Index 0 hides the whole in the addition, 1 the right part in the first subtraction, and
        /// 2 the left part in the second. The texts are rebuilt each time, so a second tap on a
        /// hidden answer shows the full equation again.
        /// </summary>
        public void EventHideEquation(int which) {
            // The duplicates exist only after a correct answer.
            if (m_NoomUp == null || m_NoomLeft == null || m_NoomRight == null)
                return;

            Compute3Eqt(m_CurrentValue, m_ValueL, m_ValueR);

            if (which == 0 && m_NoomUp.gameObject.activeInHierarchy)
                m_Eqt.text = m_ValueL + " + " + m_ValueR + " = ...";
            ShowNoom(which == 0, m_NoomUp, m_SpotUp);

            if (which == 1 && m_NoomRight.gameObject.activeInHierarchy)
                m_Eqt1.text = m_CurrentValue + " - " + m_ValueL + " = ...";
            ShowNoom(which == 1, m_NoomRight, m_SpotRight);

            if (which == 2 && m_NoomLeft.gameObject.activeInHierarchy)
                m_Eqt2.text = m_CurrentValue + " - " + m_ValueR + " = ...";
            ShowNoom(which == 2, m_NoomLeft, m_SpotLeft);
        }

        public string ToRGBHex(Color c) {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        /// <summary>
        /// Truncates after clamping to 0..1: 0.5 gives 127, 1 gives 255, so white becomes
        /// "#FFFFFF".
        /// </summary>
        private byte ToByte(float f) {
            f = Mathf.Clamp01(f);
            return (byte)(f * 255);
        }

        /// <summary>
        /// Retry after a wrong answer: removes the shown mistakes, empties both spots and brings
        /// back the keypad.
        /// </summary>
        public void Reset() {
            m_RootVerif.ClearAllChild();

            m_SpotLeft.Reset();
            m_SpotRight.Reset();
            m_BTReset.SetActive(false);
            m_Clavier.gameObject.SetActive(true);
            m_Scanner.transform.localPosition = new Vector3(0, 0, -5);
            m_Scanner.SetSize(new Vector2(1f, 1f));
        }

        public void Next() {
            m_BTNext.SetActive(false);
            RightAnswer();
        }
    }
}
