/*
 * Runs a number-bond sandbox in two stages. First a child taps a keypad key to choose a total;
 * then they split it by dragging the bond tool's slider and dropping keypad clones onto the left
 * and right spots. ComputeConfig builds the bond tool and enters the ask-total stage. A key tap,
 * or a number dropped on the top spot, goes through SetTotalNumber, which rebuilds the tool and
 * switches the keypad to drag mode. The keypad handlers check State before acting. Once both side
 * spots are filled, TestResult compares them with the slider split and shows either frozen copies
 * with equation rows or offset copies of the wrong answers; Next and Reset go back to an earlier
 * stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreLin.School.Activities.NumberBond_Quiz.Scripts;
using TalreLin.School.Activities.NumberBond_Sandbox.Scripts;
using TalreLin.School.Utilities;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core;
using TalreLin.School.Core.Activities.Sandbox;
using Zenject;
using UniRx;

namespace TalreLin.School.Activities.NumberCut_Sandbox
{
    //for number bond
    public class ScNumberCut_Sandbox : ActivitySandboxController<NumberCutSandboxConfig>
    {
        /// <summary>
        /// Prefab that CreateBdTool instantiates afresh each time the total changes; m_BdTool holds
        /// the live instance.
        /// </summary>
        public BondTools m_BdToolPrefab;
        private BondTools m_BdTool;
        #region Value
        /// <summary>
        /// Total, left and right parts of the current bond, kept as right = total minus left; all
        /// are -1 until ComputeConfig seeds a total of 2 split 1 + 1.
        /// </summary>
        private int m_ValueTotal = -1;
        private int m_ValueL = -1;
        private int m_ValueR = -1;
        #endregion
        #region Mode
        /// <summary>
        /// Current stage; the keypad touch and clone handlers read it before doing anything.
        /// </summary>
        private ScNumberCut_Sandbox.State m_State;
        /// <summary>
        /// Display options; ComputeConfig overwrites these initial values with the config's.
        /// </summary>
        private bool m_ModeEqt = true;
        private bool m_ShowSubtraction = true;
        private bool m_ShowCommutativity = true;
        #endregion
        #region Tools
        /// <summary>
        /// Public for the inspector, but CreateBdTool reassigns all three to the spots inside each
        /// new bond tool instance.
        /// </summary>
        public BondSpotQuiz m_SpotUp;
        public BondSpotQuiz m_SpotLeft;
        public BondSpotQuiz m_SpotRight;
        [SerializeField]
        private BoxCollider m_BoxPacker;
        [SerializeField]
        private Clavier m_Clavier;
        [SerializeField]
        private Nums m_NumsPrefab;
        [SerializeField]
        private GameObject m_RootVerif;
        #endregion

        #region Color

        [Inject]
        private IColorBundle m_ColBk;
        #endregion
        #region Noom
        /// <summary>
        /// Frozen copies of the correct bond numbers made by Duplicate; EventHideEquation returns
        /// early while any of them is null.
        /// </summary>
        private Nums m_NoomUp;
        private Nums m_NoomLeft;
        private Nums m_NoomRight;
        /// <summary>
        /// Copies of wrongly entered numbers; null until the first wrong answer, hidden again when
        /// the slider moves or Reset runs.
        /// </summary>
        private Nums m_WrongNoomLeft;
        private Nums m_WrongNoomRight;
        #endregion
        #region Ref equation
        [SerializeField]
        private TextMesh m_Eqt;
        [SerializeField]
        private TextMesh m_Eqt1;
        [SerializeField]
        private TextMesh m_Eqt2;
        [SerializeField]
        private TextMesh m_Eqt3;
        #endregion

        [SerializeField]
        private GameObject m_BTReset;
        [SerializeField]
        private GameObject m_BTNext;
        #region Line
        [SerializeField]
        private Material dotedLine;
        [SerializeField]
        private Material continuousLine;
        [SerializeField]
        private Material hidenLine;
        /// <summary>
        /// World distance at which a feedback line switches between dotted and solid; CreateBdTool
        /// also sizes the side spot trigger spheres from it.
        /// </summary>
        [SerializeField]
        private float switchDistance;

        private SphereCollider m_LeftSphereCollider;
        private SphereCollider m_RightSphereCollider;
        #endregion
        protected override void StartInternal()
        {
            // Stretches the packing box to 80% of the camera's visible width. For orthographicSize
            // 5 and aspect 16/9 that is 5 × 2 × 1.778 ≈ 17.8, times 0.8 ≈ 14.2 units; height and
            // depth keep their scene values.
            base.StartInternal();
            Vector3 localScale = this.m_BoxPacker.transform.localScale;
            localScale.x = UnityEngine.Camera.main.orthographicSize * 2f * UnityEngine.Camera.main.aspect;
            localScale.x *= 0.8f;
            this.m_BoxPacker.transform.localScale = localScale;
        }

        #region Clavier setting
        /// <summary>
        /// AskTotalNumber: a keypad tap picks the total. DoDecomposition: the slider and dragged
        /// keys fill the sides.
        /// </summary>
        private enum State
        {
            AskTotalNumber,
            DoDecomposition,
            Ended
        }

        /// <summary>
        /// Turns every keypad key into a plain button. Each key gets a 0.5-radius trigger sphere in
        /// place of its box collider and loses its clone listeners. While the state is
        /// AskTotalNumber, a tap sets the total from the key's value and moves on to decomposition.
        /// </summary>
        private void PrepareClavierFor_AskTotalNumber()
        {
            TouchClone[] touchClones = this.m_Clavier.GetComponentsInChildren<TouchClone>();
            for (int i = 0; i < touchClones.Length; i++)
            {
                TouchClone touchClone = touchClones[i];
                GameObject keyObject = touchClone.gameObject;
                UnityEngine.Object.Destroy(keyObject.GetComponent<BoxCollider>());
                SphereCollider sphereCollider = keyObject.AddComponent<SphereCollider>();
                sphereCollider.radius = 0.5f;
                sphereCollider.isTrigger = true;
                Touchable touchable = touchClone.GetComponent<Touchable>();
                // Clearing the clone event and the touch-down delegate before adding keeps
                // handlers from piling up when Next re-prepares the keypad.
                touchClone.m_EvtCloned.RemoveAllListeners();
                touchable.m_TouchDown = null;
                touchable.m_TouchDown += delegate ()
                {
                    if (this.m_State == ScNumberCut_Sandbox.State.AskTotalNumber)
                    {
                        ValuableNumbers valuableNumbers = touchClone.gameObject.GetComponentRecu<ValuableNumbers>();
                        // Rounding rather than casting turns a float value such as 6.9999 into 7,
                        // not 6.
                        SetTotalNumber(Mathf.RoundToInt(valuableNumbers.Value));
                        this.SetState_DoDecomposition();
                    }
                };
                // The drag axis is zero here, against (1, 1, 0) in the decomposition stage.
                touchClone.GetComponent<Dragable>().m_DragAxis = new UnityEngine.Vector3(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Rewires every key for drag-and-drop. Cloning a key hides the key and starts guide lines
        /// on the clone. A plain touch only previews the lines briefly. Both actions are ignored
        /// outside DoDecomposition.
        /// </summary>
        private void PrepareClavierFor_DoDecomposition()
        {
            TouchClone[] touchClones = this.m_Clavier.GetComponentsInChildren<TouchClone>();
            for (int i = 0; i < touchClones.Length; i++)
            {
                TouchClone touchClone = touchClones[i];
                // This is the key itself; the clone callbacks below hide and restore it through
                // this captured reference.
                TouchClone encapsulatedTouchClone = touchClone;
                UnityEngine.Object.Destroy(encapsulatedTouchClone.GetComponent<BoxCollider>());
                SphereCollider sphereCollider = encapsulatedTouchClone.gameObject.AddComponent<SphereCollider>();
                sphereCollider.radius = 0.5f;
                sphereCollider.isTrigger = true;

                touchClone.m_EvtCloned.RemoveAllListeners();
                touchClone.m_EvtCloned.AddListener((GameObject clonedObject) =>
                {
                    if (this.m_State == ScNumberCut_Sandbox.State.DoDecomposition)
                    {
                        // Stops the key's short touch-down preview and clears the children of both
                        // key and clone before the clone starts its own feedback.
                        encapsulatedTouchClone.StopAllCoroutines();
                        encapsulatedTouchClone.transform.DestroyChildren(1);
                        clonedObject.transform.DestroyChildren(1);
                        // The clone takes the key's world scale as its local scale. The key
                        // shrinks to zero until the clone is released, then returns to scale one.
                        clonedObject.transform.localScale = encapsulatedTouchClone.transform.lossyScale;
                        encapsulatedTouchClone.transform.localScale = Vector3.zero;
                        clonedObject.GetComponentRecu<Touchable>().m_TouchUp += () =>
                        {
                            encapsulatedTouchClone.transform.localScale = Vector3.one;
                        };
                        // Started on the clone's ValuableContainer, so the lines are driven by the
                        // clone's own object.
                        clonedObject.GetComponent<ValuableContainer>().StartCoroutine(Feedback_Coroutine(clonedObject));
                    }
                });
                Touchable touchable = touchClone.GetComponent<Touchable>();
                touchable.m_TouchDown = null;
                touchable.m_TouchDown += delegate ()
                {
                    if (this.m_State == ScNumberCut_Sandbox.State.DoDecomposition)
                    {
                        // A touch without dragging shows the guide lines for 0.3 seconds only.
                        encapsulatedTouchClone.StartCoroutine(FeedbackTimed_Coroutine(touchClone.gameObject));
                    }
                };
                touchClone.GetComponent<Dragable>().m_DragAxis = new UnityEngine.Vector3(1f, 1f, 0f);
            }
        }

        /// <summary>
        /// Runs Feedback_Coroutine on the touched key in parallel, stops it after 0.3 seconds, then
        /// clears the key's children with DestroyChildren(1).
        /// </summary>
        private IEnumerator FeedbackTimed_Coroutine(GameObject touched)
        {
            Coroutine parallelCoroutine = touched.GetComponent<TouchClone>().StartCoroutine(Feedback_Coroutine(touched));
            yield return new WaitForSeconds(0.3f);
            touched.GetComponent<TouchClone>().StopCoroutine(parallelCoroutine);
            touched.transform.DestroyChildren(1);
            yield break;
        }

        /// <summary>
        /// Draws two guide lines from the dragged object to the left and right spots and updates
        /// them every frame. Both start dotted with scrolling texture. When the object comes within
        /// switchDistance of one spot, that line turns solid and the other is hidden; moving back
        /// out makes both dotted again. The state is checked only on entry, and the loop ends once
        /// either LineRenderer has been destroyed.
        /// </summary>
        private IEnumerator Feedback_Coroutine(GameObject clone)
        {
            if (this.m_State == ScNumberCut_Sandbox.State.DoDecomposition)
            {
                GameObject emptyLeft = new GameObject("FeedbackLeft");
                emptyLeft.transform.SetParent(clone.transform);
                emptyLeft.transform.localPosition = Vector3.zero;
                var lineRendererLeft = emptyLeft.AddComponent<LineRenderer>();

                Vector3 posLeft = this.m_SpotLeft.transform.position;
                // End points sit one unit further along z than the spots. The distance tests use
                // Vector2.Distance, which drops z, so this offset does not affect switching.
                posLeft.z = posLeft.z + 1;
                var positionsLeft = new List<Vector3>()
                {
                    clone.transform.position,
                    posLeft
                };

                lineRendererLeft.SetPositions(positionsLeft.ToArray());

                GameObject emptyRight = new GameObject("FeedbackRight");
                emptyRight.transform.SetParent(clone.transform);
                emptyRight.transform.localPosition = Vector3.zero;
                var lineRendererRight = emptyRight.AddComponent<LineRenderer>();

                Vector3 posRight = this.m_SpotRight.transform.position;
                posRight.z = posRight.z + 1;
                var positionsRight = new List<Vector3>()
                {
                    clone.transform.position,
                    posRight
                };
                lineRendererRight.SetPositions(positionsRight.ToArray());

                lineRendererLeft.material = dotedLine;
                lineRendererRight.material = dotedLine;

                bool isLineRendererLeftDoted = true;
                bool isLineRendererRightDoted = true;


                while (true)
                {
                    if (lineRendererLeft == null)
                    {
                        break;
                    }
                    // Point 0 follows the line's own object, which sits at the clone's origin, so
                    // the line trails the drag.
                    lineRendererLeft.SetPosition(0, lineRendererLeft.transform.position);
                    if (isLineRendererLeftDoted)
                    {
                        // Reading Renderer.material gives a per-renderer instance, so the scroll
                        // changes this line only. Subtracting deltaTime moves the dashes one
                        // texture unit per second.
                        var offsetLeft = lineRendererLeft.material.mainTextureOffset;
                        offsetLeft.x -= Time.deltaTime;

                        lineRendererLeft.material.mainTextureOffset = offsetLeft;

                        // Example with switchDistance 1.5: the object 1.2 units from the left spot
                        // makes the left line solid and hides the right one.
                        if (Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) < switchDistance)
                        {
                            lineRendererLeft.material = continuousLine;
                            lineRendererRight.material = hidenLine;
                            isLineRendererLeftDoted = false;
                        }
                    }
                    else
                    {
                        // Leaving the radius again resets both lines to dotted, undoing the hide
                        // applied to the other line.
                        if (Vector2.Distance(lineRendererLeft.GetPosition(1), lineRendererLeft.transform.position) > switchDistance)
                        {
                            lineRendererLeft.material = dotedLine;
                            lineRendererRight.material = dotedLine;
                            isLineRendererLeftDoted = true;
                        }
                    }

                    // Either line being destroyed ends the coroutine, so the remaining line stops
                    // updating too.
                    if (lineRendererRight == null)
                    {
                        break;
                    }
                    lineRendererRight.SetPosition(0, lineRendererRight.transform.position);
                    if (isLineRendererRightDoted)
                    {
                        var offsetRight = lineRendererRight.material.mainTextureOffset;
                        offsetRight.x -= Time.deltaTime;

                        lineRendererRight.material.mainTextureOffset = offsetRight;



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
           
        }
        #endregion
        /// <summary>
        /// Splits a new total into halves by integer division, with the extra unit going right: 7
        /// becomes 3 + 4, 6 becomes 3 + 3. The values go onto the existing tool first, so m_BdTool
        /// must already exist, which ComputeConfig ensures. CreateBdTool then replaces that tool
        /// with a new one carrying the same total and left value.
        /// </summary>
        private void SetTotalNumber(int N)
        {
            m_ValueTotal = N;
            m_BdTool.SetValue(m_ValueTotal);
            m_ValueL = m_ValueTotal / 2;
            m_ValueR = m_ValueTotal - m_ValueL;
            m_BdTool.SetSubValue(m_ValueL);
            CreateBdTool(m_ValueTotal, m_ValueL);
        }

        #region Create Bord Num tool
        /// <summary>
        /// Destroys any previous bond tool and instantiates a new one through the injected
        /// instantiator. It loads the values, rewires the three spots and swaps the side spots' box
        /// colliders for spheres. Then it scales, positions and packs the tool to fit the screen.
        /// </summary>
        private void CreateBdTool(int TotalValue, int LeftValue)
        {
            if (m_BdTool != null)
            {
                m_BdTool.Reset();
                Destroy(m_BdTool.gameObject);
            }

            m_BdTool = instantiator.InstantiatePrefabForComponent<BondTools>(m_BdToolPrefab);

            m_BdTool.m_UpdateNums = false;
            m_BdTool.m_PlusScl = 0;
            m_BdTool.m_NumbersAreIncolor = false;

            m_ValueTotal = TotalValue;
            m_ValueL = LeftValue;
            m_BdTool.SetValue(m_ValueTotal);
            m_BdTool.SetSubValue(m_ValueL);

            m_SpotLeft = m_BdTool.TextLeft.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotRight = m_BdTool.TextRight.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotUp = m_BdTool.TextUp.gameObject.GetComponentRecu<BondSpotQuiz>();
            m_SpotLeft.Reset();
            m_SpotRight.Reset();

            // A number dropped on the new top spot restarts with that total; one dropped on either
            // side triggers the answer check.
            m_SpotUp.m_OnFilled += ChangeTotal;
            m_SpotLeft.m_OnFilled += TestResult;
            m_SpotRight.m_OnFilled += TestResult;


            m_SpotUp.m_NumberIsInColor = false;
            m_SpotLeft.m_NumberIsInColor = false;
            m_SpotRight.m_NumberIsInColor = false;

            var cloneTouchable = m_Clavier.GetComponentInChildren<TouchClone>().transform;
            var leftCollider = m_SpotLeft.GetComponentInChildren<BoxCollider>().gameObject;
            UnityEngine.Object.Destroy(leftCollider.GetComponent<BoxCollider>());
            m_LeftSphereCollider = leftCollider.AddComponent<SphereCollider>();
            // The sphere radius plus half a key's world width equals switchDistance, converted to
            // the collider's local units. With switchDistance 1.5, key width 1 and collider scale
            // 1, the radius is 1.0.
            m_LeftSphereCollider.radius = (switchDistance - cloneTouchable.lossyScale.x * 0.5f) / leftCollider.transform.lossyScale.x;
            var rightCollider = m_SpotRight.GetComponentInChildren<BoxCollider>().gameObject;
            UnityEngine.Object.Destroy(rightCollider.GetComponent<BoxCollider>());
            m_RightSphereCollider = rightCollider.AddComponent<SphereCollider>();
            m_RightSphereCollider.radius = (switchDistance - cloneTouchable.lossyScale.x * 0.5f) / rightCollider.transform.lossyScale.x;



            const float bond_scale = 1.6f;
            var scale = bond_scale;

            // The scale shrinks as the total grows: 1.6 × half the screen width / (total + 2),
            // capped at 1.6. With a half width of 8.89, total 10 gives 1.6 × 8.89 / 12 ≈ 1.19;
            // total 2 gives 3.56, which is capped to 1.6.
            var scaleBase = m_ValueTotal + 2;
            var width = UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect;
            scale = bond_scale * width / scaleBase;

            scale = Mathf.Min(scale, bond_scale);

            m_BdTool.transform.localScale = new Vector3(scale, scale, 1f);

            // The tool sits 8 units up at full scale and proportionally lower when shrunk: 8 ×
            // 1.19 / 1.6 ≈ 5.9.
            var BdToolPos = new Vector3(0, 8 * scale / bond_scale, 0);
            m_BdTool.transform.localPosition = BdToolPos;

            // The radii were computed before the tool was scaled; dividing by the scale offsets
            // the scale applied since.
            m_LeftSphereCollider.radius /= scale;
            m_RightSphereCollider.radius /= scale;

            // Packs the tool within the box stretched in StartInternal.
            var packer = new Packer(m_BoxPacker);
            packer.Pack_LL(m_BdTool.gameObject);
        }
        #endregion

        /// <summary>
        /// Starts a session from the config. It clears old answer copies, hides all equation rows,
        /// copies the display options and sets the keypad range. It then builds a 2 = 1 + 1 tool
        /// and enters the ask-total stage.
        /// </summary>
        public override void ComputeConfig(NumberCutSandboxConfig config)
        {
            base.ComputeConfig(config);
            GameObjectExtension.ClearAllChild(m_RootVerif);
            m_Clavier.gameObject.SetActive(true);
            m_Eqt.transform.parent.gameObject.SetActive(false);
            m_Eqt1.transform.parent.gameObject.SetActive(false);
            m_Eqt2.transform.parent.gameObject.SetActive(false);
            m_Eqt3.transform.parent.gameObject.SetActive(false);
            m_ModeEqt = config.ShowEquation;
            m_ShowSubtraction = config.ShowSubtraction;
            m_ShowCommutativity = config.ShowCommutativity;
            m_Clavier.SetRange(config.ClavierMax);
            m_ValueTotal = 2;
            m_ValueL = 1;
            m_ValueR = m_ValueTotal - m_ValueL;
            CreateBdTool(m_ValueTotal, m_ValueL);
            // These flags are set on the fresh top spot before SetState_AskTotalNumber resets that
            // spot.
            m_SpotUp.m_BlockFilled = true;
            m_SpotUp.IsFilled = true;
            SetState_AskTotalNumber();
        }

        #region Action stage
        /// <summary>
        /// Hides the tool's bars and sides, clears the top spot and rewires the keypad for picking
        /// a total.
        /// </summary>
        private void SetState_AskTotalNumber()
        {
            this.m_State = ScNumberCut_Sandbox.State.AskTotalNumber;
            this.m_BdTool.ShowBarsAndSides(false);
            m_SpotUp.Reset();
            PrepareClavierFor_AskTotalNumber();
        }

        /// <summary>
        /// Shows the bars and sides, rewires the keypad for drag-and-drop, and hooks the slider on
        /// the current tool.
        /// </summary>
        private void SetState_DoDecomposition()
        {
            this.m_State = ScNumberCut_Sandbox.State.DoDecomposition;
            this.m_BdTool.ShowBarsAndSides(true);
            PrepareClavierFor_DoDecomposition();
            Dragable dt = m_BdTool.m_Reglette.GetComponent<Dragable>();
            dt.m_DragAxis = Vector3.right;
            // Each slider drag recomputes the split and clears the answers. With total 9 and the
            // slider rounded to 4, left becomes 4 and right 5; the side spots empty, wrong copies
            // hide, the keypad returns and the reset button hides.
            dt.m_Dragged += delegate ()
            {
                // The slider's local y position is rounded to the nearest whole left value.
                m_ValueL = Mathf.RoundToInt(m_BdTool.m_Reglette.transform.localPosition.y);
                m_BdTool.SetSubValue(m_ValueL);
                m_ValueR = m_ValueTotal - m_ValueL;
                m_SpotLeft.Reset();
                m_SpotRight.Reset();

                if (m_WrongNoomLeft != null)
                    m_WrongNoomLeft.gameObject.SetActive(false);

                if (m_WrongNoomRight != null)
                    m_WrongNoomRight.gameObject.SetActive(false);

                m_Clavier.gameObject.SetActive(true);
                m_BTReset.SetActive(false);
            };
        }
        #endregion
        #region Test response
        /// <summary>
        /// Runs when a number is dropped on the top spot: rebuilds the bond for that value and
        /// enters decomposition.
        /// </summary>
        private void ChangeTotal()
        {
            int total = Mathf.RoundToInt(m_SpotUp.Value);
            SetTotalNumber(total);
            this.SetState_DoDecomposition();
        }
        /// <summary>
        /// Correct only when each side matches the split in its own position: for 7 split 3 + 4,
        /// entering 4 on the left and 3 on the right fails.
        /// </summary>
        private bool TestResult_LL()
        {
            return ((m_SpotLeft.Value == m_ValueL) &&
                    (m_SpotRight.Value == m_ValueR));
        }

        /// <summary>
        /// Makes a display-only copy of a bond number with a new value. Parenting to the source's
        /// parent first lets the local transform be copied directly. Assigning transform.parent to
        /// m_RootVerif then keeps the world pose, so the copy sits over the source and
        /// ComputeConfig can clear it with that root.
        /// </summary>
        private Nums Duplicate(Nums _n, int _value)
        {
            Nums noom = instantiator.InstantiatePrefabForComponent<Nums>(m_NumsPrefab);
            noom.gameObject.DestroyAll<BoxCollider>();
            noom.SetValue(_value, 1000.0f);
            noom.transform.parent = _n.transform.parent;
            noom.transform.localScale = _n.transform.localScale;
            noom.transform.localPosition = _n.transform.localPosition;
            noom.transform.rotation = _n.transform.rotation;
            noom.transform.parent = m_RootVerif.transform;
            return noom;
        }

        /// <summary>
        /// Runs whenever a side spot is filled but acts only once both are; the keypad hides and
        /// the reset button appears in either outcome.
        /// </summary>
        private void TestResult()
        {
            if (m_SpotLeft.IsFilled && m_SpotRight.IsFilled)
            {
                m_Clavier.gameObject.SetActive(false);
                if (this.TestResult_LL())
                {
                    SoundMgr.PlaySoundOnCam("Sounds/victory", 0.5f, false);
                    m_BTReset.SetActive(true);
                    // On success, frozen copies replace the live numbers and the slider hides
                    // before the equation rows are filled.
                    m_NoomLeft = Duplicate(m_BdTool.NumsLeft, m_ValueL);
                    m_NoomRight = Duplicate(m_BdTool.NumsRight, m_ValueR);
                    m_NoomUp = Duplicate(m_BdTool.NumsUp, m_ValueTotal);

                    m_BdTool.NumsLeft.gameObject.SetActive(false);
                    m_BdTool.NumsRight.gameObject.SetActive(false);
                    m_BdTool.NumsUp.gameObject.SetActive(false);
                    m_BdTool.m_Reglette.SetActive(false);

                    this.Compute3Eqt(m_ValueTotal, m_ValueL, m_ValueR);
                }
                else
                {
                    m_BTReset.SetActive(true);
                    SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.5f, false);

                    // On failure, the copies show the entered values one tool-scale unit below the
                    // tool. The left copy also shifts left by the error times the scale: expected
                    // 3, entered 5 and scale 1.2 give x − 2.4.
                    m_WrongNoomLeft = Duplicate(m_BdTool.NumsLeft, this.m_SpotLeft.Value);
                    Vector3 pos = m_WrongNoomLeft.transform.position;
                    pos.x -= (m_SpotLeft.Value - m_ValueL) * this.m_BdTool.transform.localScale.x;
                    pos.y -= this.m_BdTool.transform.localScale.y;
                    m_WrongNoomLeft.transform.position = pos;

                    m_WrongNoomRight = Duplicate(m_BdTool.NumsRight, this.m_SpotRight.Value);
                    Vector3 pos2 = m_WrongNoomRight.transform.position;
                    pos2.y -= this.m_BdTool.transform.localScale.y;
                    m_WrongNoomRight.transform.position = pos2;
                }
            }
        }

        /// <summary>
        /// True only when the first equation row is active in the hierarchy and the current split
        /// is exactly the given left and right pair.
        /// </summary>
        public bool AchievmentEquationIsVisible(int _LeftVal, int _RightVal)
        {
            if (!this.m_Eqt.gameObject.activeInHierarchy)
                return false;

            return ((m_ValueL == _LeftVal) &&
                    (m_ValueR == _RightVal));
        }
        #endregion
        #region Refresh equation area
        /// <summary>
        /// Fills the four rows for u = l + r and shows them by the options. For 7 = 3 + 4: "3 + 4 =
        /// 7" needs ShowEquation; "4 + 3 = 7" also needs ShowCommutativity and unequal parts; "7 -
        /// 4 = 3" needs only ShowSubtraction; "7 - 3 = 4" also needs unequal parts, since equal
        /// parts would repeat a row.
        /// </summary>
        private void Compute3Eqt(int _u, int _l, int _r)
        {
            m_Eqt.text = _l.ToString() + " + " + _r.ToString() + " = " + _u.ToString();
            this.m_Eqt.transform.parent.gameObject.SetActive(this.m_ModeEqt);

            m_Eqt1.text = _r.ToString() + " + " + _l.ToString() + " = " + _u.ToString();
            this.m_Eqt1.transform.parent.gameObject.SetActive(this.m_ModeEqt && (_r != _l) && m_ShowCommutativity);

            m_Eqt2.text = _u.ToString() + " - " + _r.ToString() + " = " + _l.ToString();
            this.m_Eqt2.transform.parent.gameObject.SetActive(m_ShowSubtraction);

            m_Eqt3.text = _u.ToString() + " - " + _l.ToString() + " = " + _r.ToString();
            this.m_Eqt3.transform.parent.gameObject.SetActive(m_ShowSubtraction && !(_r == _l));
        }

        private void ComputeEqtColorized(int _u, int _l, int _r, bool _mode)
        {
            return;
        }
        #endregion

        #region Show noom stuff
        /// <summary>
        /// When IsActiv is true, toggles the copy and its spot together based on the copy's current
        /// visibility; otherwise shows both.
        /// </summary>
        public void ShowNoom(bool IsActiv, Nums _Nums, BondSpotQuiz _Spot)
        {
            if (IsActiv)
            {
                bool activState = _Nums.gameObject.activeInHierarchy;
                _Nums.gameObject.SetActive(!activState);
                _Spot.gameObject.SetActive(!activState);
            }
            else
            {
                _Nums.gameObject.SetActive(true);
                _Spot.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Quiz aid after a correct answer: which 0, 1 or 2 picks the top, right or left number.
        /// The rows are rebuilt first. If the chosen copy is visible, its row becomes a question
        /// and the copy and its spot hide; choosing it again shows them with the rebuilt row. The
        /// other two copies are shown. With 7 = 3 + 4, which 1 turns the second row into "7 - 3 =
        /// ..." and hides the 4.
        /// </summary>
        public void EventHideEquation(int which)
        {
            if ((m_NoomUp == null) || (m_NoomLeft == null) || (m_NoomRight == null))
                return;

            Compute3Eqt(m_ValueTotal, m_ValueL, m_ValueR);
            if ((which == 0) && (this.m_NoomUp.gameObject.activeInHierarchy)) { this.m_Eqt.text = this.m_ValueL.ToString() + " + " + this.m_ValueR.ToString() + " = ..."; }
            ShowNoom(which == 0, m_NoomUp, this.m_SpotUp);

            if ((which == 1) && (this.m_NoomRight.gameObject.activeInHierarchy)) { this.m_Eqt1.text = this.m_ValueTotal.ToString() + " - " + this.m_ValueL.ToString() + " = ..."; }
            ShowNoom(which == 1, m_NoomRight, this.m_SpotRight);

            if ((which == 2) && (this.m_NoomLeft.gameObject.activeInHierarchy)) { this.m_Eqt2.text = this.m_ValueTotal.ToString() + " - " + this.m_ValueR.ToString() + " = ..."; }
            ShowNoom(which == 2, m_NoomLeft, this.m_SpotLeft);
        }
        #endregion

        public string ToRGBHex(Color c)
        {
            // Formats red, green and blue as two-digit uppercase hex, ignoring alpha: (1, 0.5, 0)
            // gives #FF7F00.
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private byte ToByte(float f)
        {
            // Clamps to 0–1 and truncates: 0.5 × 255 = 127.5 becomes 127.
            f = Mathf.Clamp01(f);
            return (byte)(f * 255);
        }
        //traditionnal functions
        public void Reset()
        {
            // Returns to the unanswered view of the current bond: side spots empty, keypad on,
            // equations and copies hidden, and the tool's numbers and slider shown. Copies are
            // only hidden here; ComputeConfig's clear of m_RootVerif removes them.
            m_SpotLeft.Reset();
            m_SpotRight.Reset();
            this.m_BTReset.SetActive(false);
            m_Clavier.gameObject.SetActive(true);
            m_Eqt.transform.parent.gameObject.SetActive(false);
            m_Eqt1.transform.parent.gameObject.SetActive(false);
            m_Eqt2.transform.parent.gameObject.SetActive(false);
            m_Eqt3.transform.parent.gameObject.SetActive(false);
            if (m_NoomUp != null)
                m_NoomUp.gameObject.SetActive(false);
            if (m_NoomLeft != null)
                m_NoomLeft.gameObject.SetActive(false);
            if (m_NoomRight != null)
                m_NoomRight.gameObject.SetActive(false);

            if (m_WrongNoomLeft != null)
                m_WrongNoomLeft.gameObject.SetActive(false);

            if (m_WrongNoomRight != null)
                m_WrongNoomRight.gameObject.SetActive(false);

            m_BdTool.NumsLeft.gameObject.SetActive(true);
            m_BdTool.NumsRight.gameObject.SetActive(true);
            m_BdTool.NumsUp.gameObject.SetActive(true);
            m_BdTool.m_Reglette.SetActive(true);
        }

        public void Next()
        {
            // Re-enters the ask-total stage first; Reset then restores the keypad and the tool
            // parts that the answer hid.
            this.SetState_AskTotalNumber();
            Reset();
        }
    }
}
