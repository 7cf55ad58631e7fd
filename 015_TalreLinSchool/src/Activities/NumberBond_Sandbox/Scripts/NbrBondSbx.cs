/*
 * Runs a number-bond sandbox. The child drags a keypad touch's clone towards the bond tool's top
 * spot, and a line from the clone to that spot turns from dotted to continuous within
 * switchDistance. When a new bond is set, the keypad hides, the equation rows appear, and the bond
 * tool animates from its empty pose to a packed pose. Tapping the top, left or right number puts
 * the pointing rod beside it and queues an action series that flies copies of the three texts into
 * one EqtDsp row. Colliders are disabled during animations, and m_IsFilling makes taps be ignored
 * while a fill plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts {
    public class NbrBondSbx : ActivitySandboxController<NumberBondSandboxConfig> {
        public BondTools m_BdTools;
        
        [Inject]
        private IInstantiator instantiator;
        /// <summary>
        /// Indexed 0 to 2 by FillLeft, FillMiddle and FillRight, so at least three rows are needed.
        /// </summary>
        public List<EqtDsp> m_LEqt = new List<EqtDsp>();
        /// <summary>
        /// Set true when a fill's equation animation starts, and false at its end or by CancelAnim.
        /// ClickOnNums_LL ignores taps while it is true.
        /// </summary>
        private bool m_IsFilling;
        private bool m_Refresh;
        [SerializeField] private GameObject m_RootAnim;
        [SerializeField] private PointiRodDsp m_PointRod;
        [SerializeField] private Clavier m_Clavier;
        [SerializeField] private GameObject m_RootEqt;
        [SerializeField] private BoxCollider m_BoxPacker;
        [SerializeField] private GameObject m_Inconnue;
        [SerializeField] private float animationToEmptySpeed = 0.3f;

        /// <summary>
        /// The empty pose is captured in Awake and the filled pose in OnNewBond after packing.
        /// Scales hold only the x component and are applied uniformly.
        /// </summary>
        private Vector3 bondToolsEmptyLocalPosition;
        private Vector3 bondToolsFilledLocalPosition;
        
        private float bondToolsEmptyLocalScale;
        private float bondToolsFilledLocalScale;
        
        ValuableSpot m_SpotUp;

        [SerializeField] private Material dotedLine;
        [SerializeField] private Material continuousLine;
        /// <summary>
        /// Distance at which the feedback line switches material; it also sizes the top spot's
        /// sphere collider in ComputeConfig.
        /// </summary>
        [SerializeField] private float switchDistance;
        /// <summary>
        /// A single flag written by every running Feedback_Coroutine.
        /// </summary>
        private bool isLineRendererUpDoted;

        void Awake() {
            m_BdTools.m_OnValueSet += ValueSeted;
            m_BdTools.m_OnNewBond += OnNewBond;
            m_BdTools.m_OnValueChanged += OnValueChanged;
            m_BdTools.m_OnRgltUp += OnRgltUp;
            m_BdTools.BTLeft.m_ClickedUp += ClickOnLeft;
            m_BdTools.BtRight.m_ClickedUp += ClickOnRight;
            // Sets the packer's width to 85% of the main orthographic camera's visible width. With
            // size 5 and aspect 16/9: 2 × 5 × 1.778 = 17.78, times 0.85 gives about 15.1.
            Vector3 pckScale = m_BoxPacker.transform.localScale;
            pckScale.x = Camera.main.orthographicSize * 2 * Camera.main.aspect;
            pckScale.x *= 0.85f;
            m_BoxPacker.transform.localScale = pckScale;
            // Recorded before any packing, so Reset can animate the tool back to this pose.
            bondToolsEmptyLocalPosition = m_BdTools.transform.localPosition;
            bondToolsEmptyLocalScale = m_BdTools.transform.localScale.x;
        }

        public override void ComputeConfig (NumberBondSandboxConfig config){
            base.ComputeConfig (config);
            // Setup runs first, so the keypad is active and the bond tool is reset before
            // colliders are swapped.
            Setup ();
            m_Clavier.SetRange (3, config.NbrTouch);
            // The first ValuableSpot found under the bond tool becomes the target of every
            // feedback line.
            m_SpotUp = m_BdTools.gameObject.GetComponentRecu<ValuableSpot>();

            TouchClone[] tchClones = m_Clavier.GetComponentsInChildren<TouchClone>();
            GameObject spotUpVisual = m_SpotUp.GetComponentInChildren<BoxCollider>().gameObject;
            Destroy(spotUpVisual.GetComponent<BoxCollider>());
            SphereCollider spotUpVisualSphereCollider = spotUpVisual.AddComponent<SphereCollider>();
            // The world radius is switchDistance minus half a touch's world width, divided by the
            // visual's world scale to get a local radius; (2 − 0.5) / 0.5 = 3 for switchDistance
            // 2, touch width 1 and scale 0.5. A touch's sphere has local radius 0.5, which is half
            // its width, so with uniform scales the two spheres start to overlap when their
            // centres are switchDistance apart, the same distance at which the line changes. This
            // needs at least one TouchClone.
            spotUpVisualSphereCollider.radius = (switchDistance - tchClones[0].transform.lossyScale.x * 0.5f) / spotUpVisual.transform.lossyScale.x;
            foreach (TouchClone touchClone in tchClones) {
                // Each closure below captures this particular touch.
                TouchClone encapsulatedTouchClone = touchClone;
                Destroy(encapsulatedTouchClone.GetComponent<BoxCollider>());
                SphereCollider tchCloneSphereCollider = encapsulatedTouchClone.gameObject.AddComponent<SphereCollider>();
                tchCloneSphereCollider.radius = 0.5f;
                // Trigger, so touches overlap without pushing one another.
                tchCloneSphereCollider.isTrigger = true;
                // When a touch is cloned, its own feedback line stops and any lines on the touch
                // and clone are removed. The clone takes the touch's world scale, and the touch is
                // hidden at scale zero until the clone is released. The clone then gets a feedback
                // line run by its ValuableContainer, so the line stops when the clone is
                // destroyed.
                touchClone.m_EvtCloned.AddListener
                (
                    (GameObject clone) =>
                    {
                        encapsulatedTouchClone.StopAllCoroutines();
                        DestroyDottedLinesFeedback(encapsulatedTouchClone.transform);
                        DestroyDottedLinesFeedback(clone.transform);
                    	clone.transform.localScale = encapsulatedTouchClone.transform.lossyScale;
                        encapsulatedTouchClone.transform.localScale = Vector3.zero;
                        clone.GetComponentRecu<Touchable>().m_TouchUp += () => encapsulatedTouchClone.transform.localScale = Vector3.one;
                        clone.GetComponent<ValuableContainer>().StartCoroutine(Feedback_Coroutine(clone));
    				}
                );
                // Pressing a touch shows a brief feedback line, even if no clone is dragged out.
                touchClone.GetComponent<Touchable>().m_TouchDown += () => StartCoroutine(FeedbackTimed_Coroutine(encapsulatedTouchClone.gameObject));
            }
        }
        
        /// <summary>
        /// The line coroutine is hosted on the touched TouchClone, so the StopAllCoroutines in the
        /// clone handler also ends it. This outer timer runs on the controller and, after 0.3 s,
        /// stops the line and clears it.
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

        private void DestroyDottedLinesFeedback(Transform circleTransform)
        {
            circleTransform.DestroyChildren(1);
        }

        private IEnumerator Feedback_Coroutine(GameObject clone)
        {
            // The line object is parented at the clone's origin, so its start point follows the
            // dragged clone.
            GameObject feedbackUp = new GameObject("FeedbackUp");
            feedbackUp.transform.SetParent(clone.transform);
            feedbackUp.transform.localPosition = Vector3.zero;
            LineRenderer lineRendererUp = feedbackUp.AddComponent<LineRenderer>();
            Vector3 spotUp = m_SpotUp.transform.position;
            // The end point is offset by 1 in z from the top spot. The distance tests use Vector2
            // and ignore z.
            spotUp.z += 1;
            lineRendererUp.SetPositions(new []{clone.transform.position, spotUp});
            lineRendererUp.material = dotedLine;
            isLineRendererUpDoted = true;
            // Runs until stopped or until its host is destroyed. Each frame it re-anchors the
            // start point and shifts the texture offset by one unit per second so the dots scroll.
            while (true)
            {
                lineRendererUp.SetPosition(0, lineRendererUp.transform.position);
                Vector2 textureOffsetUp = lineRendererUp.material.mainTextureOffset;
                textureOffsetUp.x -= Time.deltaTime;
                lineRendererUp.material.mainTextureOffset = textureOffsetUp;
                // The material changes only when the distance crosses switchDistance in either
                // direction, not every frame.
                if (isLineRendererUpDoted && Vector2.Distance(lineRendererUp.GetPosition(1), lineRendererUp.transform.position) < switchDistance) {
                    lineRendererUp.material = continuousLine;
                    isLineRendererUpDoted = false;
                }
                else if (!isLineRendererUpDoted && Vector2.Distance(lineRendererUp.GetPosition(1), lineRendererUp.transform.position) > switchDistance) {
                    lineRendererUp.material = dotedLine;
                    isLineRendererUpDoted = true;
                }
                yield return null;
            }
        }

        private void ValueSeted (){
            m_BdTools.Rglt.Detach (true);
            m_BdTools.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Cancels any fill, clears the rows, shows the unknown marker and hooks the number taps.
        /// It then swaps the keypad for the equation rows.
        /// </summary>
        private void OnNewBond (){
            CancelAnim ();
            ResetLEqt ();

            m_Inconnue.transform.localScale = Vector3.one;
            m_BdTools.NumsLeft.m_Tch.m_TouchUp += ClickOnLeft;
            m_BdTools.NumsRight.m_Tch.m_TouchUp += ClickOnRight;
            m_BdTools.NumsUp.m_Tch.m_TouchUp += ClickOnUp;
            m_Clavier.gameObject.SetActive (false);
            m_RootEqt.SetActive (true);
            // Packing is used only to find the filled pose. The pose is recorded, the tool is
            // snapped back to its empty pose, and it is animated to the filled pose.
            Packer pck = new Packer (m_BoxPacker);
            pck.Pack_LL (new GameObject[] { m_BdTools.gameObject });
            bondToolsFilledLocalScale = m_BdTools.transform.localScale.x;
            bondToolsFilledLocalPosition = m_BdTools.transform.localPosition;
            BlockInteraction ();
            // This child stays hidden and colliders stay off until the move ends.
            m_BdTools.transform.GetChild (0).GetChild (0).gameObject.SetActive (false);
            m_BdTools.transform.localScale = Vector3.one * bondToolsEmptyLocalScale;
            m_BdTools.transform.localPosition = bondToolsEmptyLocalPosition;
            StartCoroutine(AffineTransform_Coroutine(m_BdTools.transform, bondToolsFilledLocalScale, bondToolsFilledLocalPosition, animationToEmptySpeed, () =>
            {
                m_BdTools.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                UnblockInteraction();
            }));
        }

        /// <summary>
        /// Stops any fill and shows again the numbers that a fill may have hidden, with the rod
        /// removed.
        /// </summary>
        private void OnValueChanged (){
            CancelAnim ();
            m_Refresh = true;
            ResetLEqt();
            if (m_BdTools.NumsUp != null) {
                m_BdTools.NumsUp.gameObject.SetActive(true);
            }
            if (m_BdTools.NumsRight != null) {
                m_BdTools.NumsRight.gameObject.SetActive(true);    
            }
            if (m_BdTools.NumsLeft != null) {
                m_BdTools.NumsLeft.gameObject.SetActive(true);    
            }
            m_PointRod.gameObject.SetActive (false);
        }

        private void OnRgltUp (){
            if (m_Refresh) {
                m_Refresh = false;
            }
        }

        private Vector3 GetCenter (GameObject _go){
            Bounds b = _go.BoundsRender();
            return b.center;
        }

        /// <summary>
        /// The copy is created, and the original hidden, when this method is called, not when the
        /// series reaches it. The original reappears at the end of a fill. The copy moves to _pos,
        /// keeping its own z, with QuadOut over duration 1, then is destroyed.
        /// </summary>
        private ActionBase ActInconnue (Vector3 _pos){
            ActionSerie S = new ActionSerie ();
            GameObject GOX = Instantiate (m_Inconnue);
            m_Inconnue.transform.localScale = Vector3.zero;
            GOX.transform.parent = m_RootAnim.transform;
            GOX.transform.position = m_Inconnue.transform.position;
            Vector3 start = GOX.transform.position;
            Vector3 end = _pos;
            end.z = start.z;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3 (VALROVIA.Core.Math.Ease.QuadOut, start, end, 1);
            ActInt.m_UpdateValue += () => {
                                        GOX.transform.position = ActInt.GetValue ();
                                    };
            ActionDelegate ActDgt = new ActionDelegate ();
            ActDgt.StartActionEvent += () => {
                                           Destroy (GOX);
                                       };
            S.AddAction (ActInt);
            S.AddAction (ActDgt);
            return S;
        }

        /// <summary>
        /// Tapping the top number: the unknown marker flies to that number, which is replaced by
        /// the rod. Then the up, left and right texts fly into row 0, the number returns, and the
        /// row is marked filled. CloneText runs now, so the copies sit on top of the sources until
        /// their flight starts.
        /// </summary>
        public void FillLeft (){
            m_LEqt [0].Reset ();
            ActionSerie S = new ActionSerie ();
            S.AddAction (BlockInteraction);
            S.AddAction (ActInconnue (GetCenter (m_BdTools.NumsUp.gameObject)));
            ActionDelegate ActDgtDown = new ActionDelegate ();
            ActDgtDown.StartActionEvent += () => {
                                               m_BdTools.NumsUp.gameObject.SetActive (false);
                                               m_PointRod.gameObject.SetActive (true);
                                           };
            ActionDelegate ActDgtUp = new ActionDelegate ();
            ActDgtUp.StartActionEvent += () => {
                                             m_BdTools.NumsUp.gameObject.SetActive (true);
                                             m_PointRod.gameObject.SetActive (false);
                                         };
            S.AddAction (ActDgtDown);
            S.AddAction (new ActionWait (0.5f));
            S.AddAction (ActFillEqt (CloneText (m_BdTools.TextLeft),
                                     CloneText (m_BdTools.TextRight),
                                     CloneText (m_BdTools.TextUp),
                                     m_LEqt [0]));
            S.AddAction (new ActionWait (1));
            S.AddAction (ActDgtUp);
            S.AddAction (() => {
                             m_LEqt [0].SetFilled ();
                             m_IsFilling = false;
                         });
            S.AddAction (() => {
                             m_Inconnue.transform.localScale = Vector3.one;
                         });
            S.AddAction (UnblockInteraction);
            // Queued on the base class's actionManager, which CancelAnim clears to abort a fill
            // part-way.
            actionManager.Add (S);
        }

        /// <summary>
        /// Tapping the right number fills row 1: the up text lands in V1, left in V2 and right in
        /// V3, with the right text flying first.
        /// </summary>
        public void FillMiddle (){
            m_LEqt [1].Reset ();
            ActionSerie S = new ActionSerie ();
            S.AddAction (BlockInteraction);
            S.AddAction (ActInconnue (GetCenter (m_BdTools.NumsRight.gameObject)));
            ActionDelegate ActDgtDown = new ActionDelegate ();
            ActDgtDown.StartActionEvent += () => {
                                               m_BdTools.NumsRight.gameObject.SetActive (false);
                                               m_PointRod.gameObject.SetActive (true);
                                           };
            ActionDelegate ActDgtUp = new ActionDelegate ();
            ActDgtUp.StartActionEvent += () => {
                                             m_BdTools.NumsRight.gameObject.SetActive (true);
                                             m_PointRod.gameObject.SetActive (false);
                                         };
            S.AddAction (ActDgtDown);
            S.AddAction (new ActionWait (0.5f));
            S.AddAction (ActFillEqt (CloneText (m_BdTools.TextUp),
                                     CloneText (m_BdTools.TextLeft),
                                     CloneText (m_BdTools.TextRight),
                                     m_LEqt [1]));
            S.AddAction (new ActionWait (1));
            S.AddAction (ActDgtUp);
            S.AddAction (() => {
                             m_LEqt [1].SetFilled ();
                             m_IsFilling = false;
                         });
            S.AddAction (() => {
                             m_Inconnue.transform.localScale = Vector3.one;
                         });
            S.AddAction (UnblockInteraction);
            actionManager.Add (S);
        }

        /// <summary>
        /// Tapping the left number fills row 2: the up text lands in V1, right in V2 and left in
        /// V3, with the left text flying first.
        /// </summary>
        public void FillRight (){
            m_LEqt [2].Reset ();
            ActionSerie S = new ActionSerie ();
            S.AddAction (BlockInteraction);
            S.AddAction (ActInconnue (GetCenter (m_BdTools.NumsLeft.gameObject)));
            ActionDelegate ActDgtDown = new ActionDelegate ();
            ActDgtDown.StartActionEvent += () => {
                                               m_BdTools.NumsLeft.gameObject.SetActive (false);
                                               m_PointRod.gameObject.SetActive (true);
                                           };
            ActionDelegate ActDgtUp = new ActionDelegate ();
            ActDgtUp.StartActionEvent += () => {
                                             m_BdTools.NumsLeft.gameObject.SetActive (true);
                                             m_PointRod.gameObject.SetActive (false);
                                         };
            S.AddAction (ActDgtDown);
            S.AddAction (new ActionWait (0.5f));
            S.AddAction (ActFillEqt (CloneText (m_BdTools.TextUp),
                                     CloneText (m_BdTools.TextRight),
                                     CloneText (m_BdTools.TextLeft),
                                     m_LEqt [2]));
            S.AddAction (new ActionWait (1));
            S.AddAction (ActDgtUp);
            S.AddAction (() => {
                             m_LEqt [2].SetFilled ();
                             m_IsFilling = false;
                         });
            S.AddAction (() => {
                             m_Inconnue.transform.localScale = Vector3.one;
                         });
            S.AddAction (UnblockInteraction);
            actionManager.Add (S);
        }

        /// <summary>
        /// m_IsFilling is reset here because the queued action that would clear it is dropped.
        /// Clearing m_RootAnim removes text copies and unknown markers still in flight.
        /// </summary>
        private void CancelAnim (){
            m_IsFilling = false;
            actionManager.Clear ();
            GameObjectExtension.ClearAllChild(m_RootAnim);
        }

        private ActionBase ActFillEqt (TextMesh _V1,
                                       TextMesh _V2,
                                       TextMesh _V3,
                                       EqtDsp _eqt){
            ActionSerie ActS = new ActionSerie ();
            ActS.AddAction (() => {
                                m_IsFilling = true;
                            });
            // _V3 flies first, then _V1, then _V2, one after another.
            ActS.AddAction (ActFillEqt_LL (_V3, _eqt.V3));
            ActS.AddAction (ActFillEqt_LL (_V1, _eqt.V1));
            ActS.AddAction (ActFillEqt_LL (_V2, _eqt.V2));

            return ActS;
        }

        private TextMesh CloneText (TextMesh _source){
            TextMesh tm = instantiator.InstantiatePrefabForComponent<TextMesh>(_source);
            tm.transform.parent = m_RootAnim.transform;
            tm.transform.localRotation = Quaternion.identity;
            // The clone's local scale is set to the source's world scale. This matches the source
            // on screen only while m_RootAnim has unit world scale.
            tm.transform.localScale = _source.transform.lossyScale;
            tm.transform.position = _source.transform.position;
            return tm;
        }

        private ActionBase ActFillEqt_LL (TextMesh _source,
                                          TextMesh _rslt){
            ActionSerie S = new ActionSerie ();
            // Start and end values are read now, when the series is built. Moving the row or
            // source afterwards does not change the path.
            Vector3 startPos = _source.transform.position;
            Vector3 endPos = _rslt.transform.position;
            Vector3 startScl = _source.transform.localScale;
            // The scale goes from the copy's local scale to the target's world scale, the same
            // local-as-world treatment as in CloneText.
            Vector3 endScl = _rslt.transform.lossyScale;
            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3 (VALROVIA.Core.Math.Ease.QuadOut,
                                                             startPos,
                                                             endPos,
                                                             1.5f);
            ActIntPos.m_UpdateValue += () => {
                                           _source.transform.position = ActIntPos.GetValue ();
                                       };
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3 (VALROVIA.Core.Math.Ease.QuadOut,
                                                             startScl,
                                                             endScl,
                                                             1.5f);
            ActIntScl.m_UpdateValue += () => {
                                           _source.transform.localScale = ActIntScl.GetValue ();
                                       };
            ActionParallel ActPara = new ActionParallel ();
            ActPara.AddAction (ActIntPos);
            ActPara.AddAction (ActIntScl);

            ActionDelegate ActDgt = new ActionDelegate ();
            // When both 1.5-long tweens finish, the row takes the copy's text and colour, and the
            // copy is destroyed.
            ActDgt.StartActionEvent += () => {
                                           _rslt.text = _source.text;
                                           _rslt.color = _source.color;
                                           Destroy (_source.gameObject);
                                       };
            S.AddAction (ActPara);
            S.AddAction (ActDgt);
            return S;
        }

        /// <summary>
        /// Returns the view to keypad mode: the numbers are visible, the unknown marker and rod are
        /// hidden, the tool and rows are empty, and all queued or in-flight animations are removed.
        /// </summary>
        private void Setup (){
            if (m_BdTools.NumsUp != null) {
                m_BdTools.NumsUp.gameObject.SetActive (true);
            }
            if (m_BdTools.NumsRight != null) {
                m_BdTools.NumsRight.gameObject.SetActive (true);
            }
            if (m_BdTools.NumsLeft != null) {
                m_BdTools.NumsLeft.gameObject.SetActive (true);
            }            
            m_Inconnue.transform.localScale = Vector3.zero;
            m_PointRod.gameObject.SetActive (false);
            m_BdTools.Reset ();
            ResetLEqt ();
            actionManager.Clear ();
            GameObjectExtension.ClearAllChild(m_RootAnim);
            m_Clavier.gameObject.SetActive (true);
            m_RootEqt.SetActive (false);
        }

        public void Reset (){
            Setup ();
            BlockInteraction();
            // Animates from the current pose back to the pose recorded in Awake, with colliders
            // off until it finishes.
            StartCoroutine(AffineTransform_Coroutine(m_BdTools.transform, bondToolsEmptyLocalScale, bondToolsEmptyLocalPosition, animationToEmptySpeed, UnblockInteraction));
        }

        private void BlockInteraction (){
            // GetComponentsInChildren skips inactive objects, so colliders under hidden children
            // are left as they are.
            foreach (Collider c in m_BdTools.GetComponentsInChildren<Collider> ()) {
                c.enabled = false;
            }
        }

        private void UnblockInteraction (){
            foreach (Collider c in m_BdTools.GetComponentsInChildren<Collider> ()) {
                c.enabled = true;
            }
        }

        /// <summary>
        /// Linear interpolation over time seconds of Time.time. With time 0.3, at 0.15 s t is 0.5
        /// and the scale is halfway. The final assignments land exactly on the target, and a time
        /// of zero or less skips the loop. Only the x of the initial scale is read, and the result
        /// is applied uniformly.
        /// </summary>
        private IEnumerator AffineTransform_Coroutine(Transform objectToTransform, float targetLocalScale, Vector3 targetLocalPosition, float time, Action OnEnd)
        {
            float initLocalScale = objectToTransform.transform.localScale.x;
            Vector3 initLocalPositoin = objectToTransform.transform.localPosition;
            float startTime = Time.time;
            while (Time.time - startTime < time)
            {
                float t = (Time.time - startTime) / time;
                objectToTransform.localScale = Vector3.one * Mathf.Lerp(initLocalScale, targetLocalScale, t);
                objectToTransform.localPosition = Vector3.Lerp(initLocalPositoin, targetLocalPosition, t);
                yield return null;
            }

            objectToTransform.localScale = Vector3.one * targetLocalScale;
            objectToTransform.localPosition = targetLocalPosition;

            if (OnEnd != null)
                OnEnd();
        }

        private void ResetLEqt (){
            for (int i = 0; i < m_LEqt.Count; i++) {
                m_LEqt [i].Reset ();
            }
        }

        /// <summary>
        /// Top goes to row 0, left to row 2 and right to row 1.
        /// </summary>
        private void ClickOnUp (){
            ClickOnNums_LL (m_BdTools.NumsUp, FillLeft);
        }

        private void ClickOnLeft (){
            ClickOnNums_LL (m_BdTools.NumsLeft, FillRight);
        }

        private void ClickOnRight (){
            ClickOnNums_LL (m_BdTools.NumsRight, FillMiddle);
        }

        private void ClickOnNums_LL (Nums _n,
                                     Action _func){
            if (!m_IsFilling) {
                // The rod is sized from the number's world scale and value, rotated −90° about z,
                // and placed half a scaled unit to the number's right.
                m_PointRod.transform.localScale = Vector3.one * _n.transform.lossyScale.x;
                m_PointRod.SetSize (_n.IntValue);
                m_PointRod.transform.localRotation = Quaternion.Euler (0, 0, -90);
                m_PointRod.transform.position = _n.transform.position + new Vector3 (0.5f * _n.transform.lossyScale.x, 0, 0);
                _func ();
            }
        }
    }
}
