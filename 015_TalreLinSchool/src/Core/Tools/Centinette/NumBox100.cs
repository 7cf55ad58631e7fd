/*
 * Runs a counting box that holds 0–100 units. Its animated removals, emptying and hundred-stacking
 * are built as action sequences and advanced from Update each frame. NumBox100 keeps its own units
 * in the base value, clamped to 0–100. NumBox100ListHundred stacks cloned full-100 images, and the
 * stack's count times 100 is added to Value; the touch buttons and ActionAddHundred move a full
 * box into that stack. Boxes are chained with SetNextBox: a removal larger than a box draws the
 * rest from the preceding box, and smart-mode and door settings pass on to the next box.
 * Controller tokens lock a box while a sequence runs, so further empty or remove requests are
 * ignored until no token is alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities.Controller;

namespace TalreLin.School.Core.Tools.Centinette
{
    /// <summary>
    /// The box is both the controllable and its own controller: each long action attaches the box
    /// itself as controller, and the end of the sequence raises onReleaseControllable.
    /// </summary>
    public class NumBox100 : NumBox.NumBoxBase, IControllable, IController
    {
        public event Action<IControllable, IController> onReleaseControllable;
        [SerializeField] Levier.Levier m_LevierDoors = null;
        [SerializeField] Levier.Levier m_LevierEmpty = null;
        [SerializeField] Levier.Levier m_LevierRemoveOne = null;
        [SerializeField] Bumper.Bumper m_BumperHideTens = null;
        [SerializeField] GameObject m_NumPipe = null;
        [SerializeField] PipeBox100 m_PipeBox = null;
        [SerializeField] Ampoule m_Ampoule = null;

        /// <summary>
        /// Links set by SetNextBox. m_NextNumBox receives smart-mode and door changes;
        /// precedentNumBox is the box Remove draws from when this one holds too little. Either link
        /// may be null.
        /// </summary>
        NumBox100 m_NextNumBox;
        NumBox100 precedentNumBox;
        [SerializeField]
        GameObject m_Aiguille;
        public GameObject m_ToCreate;

        public EventGO m_EvtEject;
        [SerializeField] GameObject m_EjectPoint;
        /// <summary>
        /// Entries come only from AttachController. A token unsubscribes and removes itself when
        /// its control is released, and IsLocked counts only the tokens that are still alive.
        /// </summary>
        public List<IControllerToken> controllerTokens = new List<IControllerToken>();
        private bool m_CompteurIsHide;
        [SerializeField] GameObject m_CacheCpt = null;

        [SerializeField] bool m_AcceptAbove100;
        [SerializeField] GameObject m_ImageFull100;

        /// <summary>
        /// Stack of full hundreds shown outside the box; its GetValue is added to m_Value in Value.
        /// </summary>
        NumBox100ListHundred m_BoxListHundred = new NumBox100ListHundred();
        [SerializeField] NumBox100ButtonHundred m_ButtonAddHundred = null;
        [SerializeField] NumBox100ButtonHundred m_ButtonRemoveHundred = null;
        [SerializeField] BoxCollider m_BornBox = null;

        public bool IsLocked { get { return controllerTokens.Count(t => t.IsAlive) > 0; } }
        public bool CompteurIsHide { get { return m_CompteurIsHide; } }

        /// <summary>
        /// True when the tens bumper is missing or inactive as Init starts; ComputeBumper then
        /// never touches it for the life of the box.
        /// </summary>
        private bool bumperTensHiddenAtStart;

        protected override void Init()
        {
            if(m_BumperHideTens != null)
            {
                bumperTensHiddenAtStart = !m_BumperHideTens.gameObject.activeInHierarchy;
            }
            else
            {
                bumperTensHiddenAtStart = true;
            }
            base.Init();

            // Hundred support exists only when the full-100 image is assigned. Both hundred
            // buttons must then be assigned too; they start hidden until ShowButtonHundred shows
            // them.
            if (m_ImageFull100)
            {
                m_ImageFull100.SetActive(false);
                m_BoxListHundred.Init(this, m_ImageFull100);
                m_ButtonAddHundred.Init(m_BoxListHundred, true);
                m_ButtonRemoveHundred.Init(m_BoxListHundred, false);
                m_ButtonAddHundred.gameObject.SetActive(false);
                m_ButtonRemoveHundred.gameObject.SetActive(false);
            }

            // Applies the bumper for the starting value before subscribing, so later value changes
            // keep it in step; OnDestroy removes the same handler.
            ComputeBumper(m_ForcedValue);
            m_OnValueChange += ComputeBumper;
        }

        private void OnDestroy()
        {
            m_OnValueChange -= ComputeBumper;
        }

        private void ComputeBumper(int value)
        {
            if(bumperTensHiddenAtStart){
                return;
            }
            if(m_BumperHideTens != null){
                // The bumper shows once the box holds at least one ten: 9 hides it, 10 shows it.
                m_BumperHideTens.gameObject.SetActive(value >= 10);
            }
        }

        /// <summary>
        /// Empty overrides turn off the base box-layout computation for this box.
        /// </summary>
        public override void ComputeLBox(int _value, bool _force = false) { }
        protected override void ComputeLBoxPos() { }

        public override void SetValue(float _value, float _valueMax = -1)
        {
            // Only the units live in the base value, so the input is rounded and clamped. For
            // example, 137.6 becomes 100, and the hundreds stack is not changed here.
            int value = Mathf.Clamp(Mathf.RoundToInt(_value), 0, 100);
            base.SetValue(value, _valueMax);
        }
        /// <summary>
        /// In quiz mode the quiz value is reported; otherwise 42 units with three stacked hundreds
        /// give 342.
        /// </summary>
        public override float Value { get { if (m_QuizMode) { return (m_QuizVal); } else { return (m_Value + m_BoxListHundred.GetValue()); } } }
        public override int IntValue { get { return Mathf.RoundToInt(Value); } }
        /// <summary>
        /// Units in the box only, without the hundreds stack; the remove paths and the remove-one
        /// lever rely on this.
        /// </summary>
        public override int GetInternalValue() { return Mathf.RoundToInt(m_Value); }

        void UpdateAiguille()
        {
            // Maps 0–100 units to 0–90 degrees (50 gives 45). That end value goes through
            // Interpolation.Interpolate at 0.5 with a BackInOut ease before it sets the needle's Z
            // rotation.
            float div = (m_Value) / 100;
            div *= 90;
            div = Interpolation.Interpolate(0, 0 + div, 0.5f, 1f, Ease.BackInOut);
            m_Aiguille.SetZRot(div);
        }

        void Update()
        {
            // Order each frame: base door and box updates, both action managers, the hundreds
            // stack's own actions, then button and lever visibility, which read the values those
            // actions just changed.
            UpdateDoors();
            UpdateBoxes();
            m_ActMgr.Update();
            m_ActMgrDoors.Update();
            m_BoxListHundred.Update();
            ShowButtonHundred();
            SetLeverState();
        }

        public void EmptyBoxEvt(bool _value)
        {
            // Only the lever's switched-on edge empties the box; false is ignored.
            if (_value) { EmptyBox(); }
        }

        private void EmptyBox()
        {
            // A locked box ignores the request. ComputeActEmptyBox is built while m_UnitName still
            // names the unit used for the pipe textures; the name and blocked flag are cleared
            // only afterwards, at once, while the animation is merely queued.
            if (!IsLocked)
            {
                AttachController(this);
                m_ActMgr.Add(ComputeActEmptyBox());
                m_UnitBlocked = false;
                m_UnitName = "";
            }
        }

        public void EmptyBoxForHundred()
        {
            // Sets the units through the base setter, skipping the clamp. ActionAddHundred calls
            // this after stacking a full 100, so Value goes from 100 + 0 to 0 + 100 and stays the
            // same.
            base.SetValue(0, -1);
        }

        /// <summary>
        /// Counterpart that sets the units back to a full 100 through the base setter.
        /// </summary>
        public void FillBoxWithHundred()
        {
            base.SetValue(100, -1);
        }


        private void ShowButtonHundred()
        {
            // Hundred buttons are managed only when the box accepts values above 100.
            if (!m_AcceptAbove100) { return; }

            bool onShowButton = false;
            // Add is offered only when the box holds exactly 100 units. Remove is offered only
            // when the box is empty and at least one hundred is stacked, so 0 units with 200
            // stacked shows remove alone.
            if (m_Value == 100) { onShowButton = true; }
            m_ButtonAddHundred.gameObject.SetActive(onShowButton);

            onShowButton = false;
            if (m_Value == 0 && m_BoxListHundred.GetValue() > 0) { onShowButton = true; }
            m_ButtonRemoveHundred.gameObject.SetActive(onShowButton);

            // Editor-only shortcuts that ignore the button conditions: G stacks a hundred, H
            // removes one.
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.G)) { m_BoxListHundred.AddHundred(); }
                if (Input.GetKeyDown(KeyCode.H)) { m_BoxListHundred.RemoveHundred(); }
            }
        }

        private void SetLeverState()
        {
            bool onActivateable = true;
            // The remove-one lever needs units in the box itself, while the empty lever accepts
            // any total, including stacked hundreds; both are disabled while the pipe box is
            // filling. For example, 0 units with 200 stacked enables only the empty lever.
            onActivateable = this.GetInternalValue() > 0;
            if (m_PipeBox.IsFilling) { onActivateable = false; }
            this.m_LevierRemoveOne.SetIsActivated(onActivateable);

            onActivateable = IntValue > 0;
            if (m_PipeBox.IsFilling) { onActivateable = false; }
            this.m_LevierEmpty.SetIsActivated(onActivateable);
        }
        private ActionBase ComputeActEmptyBox()
        {
            var totalSeq = new ActionSerie();
            // Pipes are grouped by their exact world Y, so each row of slots starts falling
            // together.
            var dicPerY = new Dictionary<float, List<GameObject>>();

            for (int j = 0; j < m_lBox.Count; ++j) {
                // Each filled slot of each sub-box is replaced by a pipe object at the same
                // position, textured with the current unit's icon, and the slot is hidden.
                int iPerBox = m_lBox[j].m_Value;
                for (int i = 0; i < iPerBox; ++i) {
                    GameObject oBx = m_lBox[j].GetSlot(i);
                    GameObject objPipe = instantiator.InstantiatePrefab(m_NumPipe);
                    objPipe.transform.position = oBx.transform.position;
                    objPipe.GetComponentRecu<Renderer>().GetMat().mainTexture = m_TagIcoBk.GetElement(m_UnitName);
                    oBx.SetActive(false); float objY = objPipe.transform.position.y;
                    if (!dicPerY.ContainsKey(objY)) { dicPerY.Add(objY, new List<GameObject>()); }
                    dicPerY[objY].Add(objPipe);
                }
            }

            var lY = dicPerY.Keys.ToList();
            // Rows are sorted by ascending Y, and each later row waits 0.2 s more: with three rows
            // the delays are 0, 0.2 and 0.4 s. Each pipe drops 20 units over 2 s and is then
            // destroyed.
            lY.Sort();
            var totTime = 0f;
            ActionParallel par = new ActionParallel();
            for (int y = 0; y < lY.Count; y++) {
                var lGO = dicPerY[lY[y]];
                for (int i = 0; i < lGO.Count; i++) {
                    var GO = lGO[i];
                    var finalPos = GO.transform.position;
                    finalPos.y -= 20f;
                    ActionGoTo actGo = new ActionGoTo(GO, finalPos, 2.0f, Ease.BackInOut);
                    var seqTime = new ActionSerie();
                    seqTime.AddAction(new ActionWait(totTime));
                    seqTime.AddAction(actGo);
                    seqTime.AddAction(() => { Destroy(GO); });
                    par.AddAction(seqTime);
                }

                totTime += 0.2f;
            }

            // Before the drop, the door lever is switched off if it is on, then disabled. After
            // the pipes are gone, the units are set to 0, the empty lever is reset and the release
            // event fires; the stacked hundreds are not touched.
            if (m_LevierDoors.IsOn)
            {
                totalSeq.AddAction(() =>
                {
                    m_LevierDoors.SetIsOn(false);
                });
            }
            totalSeq.AddAction(() =>
            {
                m_LevierDoors.SetIsActivated(false);
            });
            totalSeq.AddAction(par);
            totalSeq.AddAction(() =>
            {
                SetValue(0, -1);
                m_LevierEmpty.SetIsOn(false);
                ReleaseControllable(this);
            });

            return (totalSeq);
        }

        private ActionBase Remove_Smart_Action(int _value)
        {
            // Splits the request into whole tens and single units. For example, 47 units and a
            // request of 23 give valMod 7, two tens to remove and three singles.
            int StartValue = GetInternalValue();
            int valMod = StartValue % 10;
            int Nbr10ToRm = Mathf.FloorToInt((float)(_value) / (float)(10));
            int valImp = _value % 10;

            var FirstBx = GetCurrentBox();
            List<NumBox.Box> lBx = new List<NumBox.Box>();
            List<Nums.Scripts.Nums> lNum = new List<Nums.Scripts.Nums>();
            List<Nums.Scripts.Nums> lNumAnim = new List<Nums.Scripts.Nums>();

            var sequence = new ActionSerie();
            for (int i = 0; i < Nbr10ToRm; ++i)
            {
                // With those numbers the boxes looked up are for values 39 and 29. For each ten,
                // one 10-valued Nums is made at that box, hidden at zero scale and stripped of
                // colliders; a second one is made at the eject point to be ejected.
                lBx.Add(GetBxFromValue(StartValue - (valMod + 1) - (i * 10)));
                var N = instantiator.InstantiatePrefab(m_ToCreate).GetComponent<Nums.Scripts.Nums>();
                N.SetValue(10);
                N.transform.position = lBx[i].transform.position;
                N.transform.position += new Vector3(0.5f, 0, -0.1f);
                N.transform.localScale = Vector3.zero;
                N.gameObject.DestroyAll<BoxCollider>();
                lNum.Add(N);

                var NAnim = instantiator.InstantiatePrefab(m_ToCreate).GetComponent<Nums.Scripts.Nums>();
                NAnim.SetValue(10);
                NAnim.transform.localScale = Vector3.zero;
                NAnim.transform.position = m_EjectPoint.transform.position;
                // When a born box is set, the ejected ten's Dragable gets it, the same way single
                // units do in ActRemoveOne_LL.
                if (m_BornBox != null) {
                    var dragable = NAnim.gameObject.GetComponentRecu<Dragable>();
                    if (dragable != null) {
                        dragable.m_BornBox = m_BornBox;
                    }
                }
                lNumAnim.Add(NAnim);
            }

            // First phase, one ten at a time: its label grows to the box's Y scale in 0.75 s, that
            // box is then set to 0, and a 0.25 s pause follows.
            float s = this.transform.localScale.y;
            for (int i = 0; i < lBx.Count; ++i)
            {
                //emptier boîte +
                Nums.Scripts.Nums N = lNum[i];
                NumBox.Box Bx = lBx[i];
                var ActIntScl = new ActionInterpolateVec3(Ease.QuadOutIn, Vector3.zero, Vector3.one * s, 0.75f);
                ActIntScl.m_UpdateValue += () => { N.transform.localScale = ActIntScl.GetValue(); };
                ActionDelegate ActDelScl = new ActionDelegate();
                ActDelScl.StartActionEvent += () => { Bx.SetValue(0); };
                sequence.AddAction(ActIntScl);
                sequence.AddAction(ActDelScl);
                sequence.AddAction(new ActionWait(0.25f));
            }
            // Second phase: each label collapses vertically while rising up to 10 times the scale
            // above its box, in parallel with the ejection of the matching ten.
            for (int i = 0; i < lBx.Count; ++i)
            {
                Nums.Scripts.Nums N = lNum[i];
                Nums.Scripts.Nums NEjected = lNumAnim[i];
                NumBox.Box Bx = lBx[i];
                var parSeq = new ActionParallel();
                var ActIntScl = new ActionInterpolate(Ease.Linear, 1, 0, 0.5f);
                ActIntScl.m_UpdateValue += () =>
                {
                    N.transform.localScale = new Vector3(1, ActIntScl.GetValue(), 1) * s;
                    N.transform.position = Bx.transform.position + new Vector3(0.5f, 0, -0.1f);
                    N.transform.position = N.transform.position + new Vector3(0, (1 - ActIntScl.GetValue()) * 10 * s, 0);
                };

                parSeq.AddAction(ActIntScl);
                // Passed as a delegate, so the ejection action is not built while this sequence is
                // being assembled.
                parSeq.AddAction(new ActionInsertAction(() => ActionEject(NEjected.gameObject)));

                sequence.AddAction(parSeq);
                sequence.AddAction(new ActionWait(0.25f));
            }

            // When the start value had loose units, MoveUnits slides them from the box that was
            // current before any change into the last emptied box; the 7 units of 47 go into the
            // box for 29.
            if (valMod > 0 && Nbr10ToRm > 0)
            {
                sequence.AddAction(new ActionInsertActionArg<NumBox.Box, NumBox.Box>(MoveUnits, FirstBx, lBx[lBx.Count - 1]));
            }

            var actDelValue = new ActionDelegate();
            // The value is committed only after the animations: 47 minus 20 gives 27, and the
            // three singles then bring it to 24 one at a time.
            actDelValue.StartActionEvent += () => SetValue(StartValue - (Nbr10ToRm * 10));
            sequence.AddAction(actDelValue);

            if (valImp > 0)
            {
                var seqRemoveOne = new ActionSerie();
                for (int i = 0; i < valImp; ++i)
                {
                    // Each single is decremented first, and its ejection is built only when
                    // reached, so ActRemoveOne_LL reads the already lowered value.
                    seqRemoveOne.AddAction(() => Remove_LL(1));
                    seqRemoveOne.AddAction(new ActionInsertAction(ActRemoveOne_LL));
                }
                sequence.AddAction(seqRemoveOne);
            }

            var evtActFinish = new ActionDelegate();
            evtActFinish.StartActionEvent += () => { m_LevierRemoveOne.SetIsOn(false); ReleaseControllable(this); };
            sequence.AddAction(evtActFinish);
            return (sequence);
        }

        public void Remove_Smart(int _value)
        {
            Remove(_value, true);
        }
        public void Remove(int _value)
        {
            Remove(_value, false);
        }

        public void Remove(int _value, bool smartMode)
        {
            int value = GetInternalValue();
            int precedentValue = precedentNumBox != null ? precedentNumBox.GetInternalValue() : 0;

            // Allowed when this box is unlocked and not empty, both boxes together hold enough,
            // and the preceding box is unlocked whenever it must contribute; otherwise the remove
            // lever just springs back. For example, 30 here, 80 before and a request of 45 take 30
            // from this box and 15 from the preceding one.
            if (!IsLocked && value > 0 && value + precedentValue >= _value && (value >= _value || !precedentNumBox.IsLocked))
            {
                AttachController(this);
                // Both boxes are locked for the whole sequence. The preceding box's part is built
                // by its own methods but queued on this box's action manager, after this box's
                // part.
                precedentNumBox?.AttachController(this);
                ActionSerie actMainSequence = new ActionSerie();

                int valueFromThisBox = Mathf.Min(_value, value);
                // Zero or negative when this box alone is enough; only a positive remainder adds
                // the preceding box's step.
                int valueFromPrecedentBox = _value - value;
                ActionBase thisRemoveAction = smartMode ? Remove_Smart_Action(valueFromThisBox) : Remove_Action(valueFromThisBox);
                actMainSequence.AddAction(thisRemoveAction);
                if (valueFromPrecedentBox > 0)
                {
                    ActionBase precedentRemoveAction = smartMode ? precedentNumBox.Remove_Smart_Action(valueFromPrecedentBox) : precedentNumBox.Remove_Action(valueFromPrecedentBox);
                    actMainSequence.AddAction(precedentRemoveAction);
                }

                actMainSequence.AddAction(() =>
                {
                    ReleaseControllable(this);
                    ReleaseControllable(precedentNumBox);
                });
                m_ActMgr.Add(actMainSequence);
            }
            else
            {
                m_LevierRemoveOne.SetIsOn(false);
            }
        }

        private ActionBase Remove_Action(int _value)
        {
            var sequenceMain = new ActionSerie();
            var sequenceRemoves = new ActionSerie();
            // Same per-unit pattern as the singles in Remove_Smart_Action: decrement, then an
            // ejection built lazily. Afterwards the remove lever springs back, without raising the
            // release event itself.
            for (int i = 0; i < _value; ++i)
            {
                sequenceRemoves.AddAction(() => Remove_LL(1));
                sequenceRemoves.AddAction(new ActionInsertAction(ActRemoveOne_LL));
            }

            var actDelLeverState = new ActionDelegate();
            actDelLeverState.StartActionEvent += () => { m_LevierRemoveOne.SetIsOn(false); };
            sequenceMain.AddAction(sequenceRemoves);
            sequenceMain.AddAction(actDelLeverState);
            return (sequenceMain);
        }

        public void RemoveOne()
        {
            // Decrements at once and queues only the ejection animation; when nothing is left, the
            // lever springs back.
            if (IntValue > 0)
            {
                Remove_LL(1);
                m_ActMgr.Add(ActRemoveOne());
            }
            else
            {
                m_LevierRemoveOne.SetIsOn(false);
            }
        }
        private ActionBase ActRemoveOne()
        {
            var sequenceMain = new ActionSerie();
            sequenceMain.AddAction(new ActionInsertAction(ActRemoveOne_LL));

            var ActDel = new ActionDelegate();
            ActDel.StartActionEvent += () => { m_LevierRemoveOne.SetIsOn(false); };
            sequenceMain.AddAction(ActDel);
            return sequenceMain;
        }

        private ActionBase ActRemoveOne_LL()
        {
            var sequenceMain = new ActionSerie();

            // Runs after the value was lowered. When 13 becomes 12, it hides slot index 12 of the
            // box looked up for 13, which is the unit just removed, and ejects a new 1-valued
            // object in its place.
            GameObject Slot = GetBxFromValue(GetInternalValue() + 1).GetSlot(GetInternalValue());
            GameObject NP = instantiator.InstantiatePrefab(m_ToCreate);
            NP.GetComponent<ValuableBase>().SetValue(1);
            if (m_BornBox != null)
            {
                var dragable = NP.GetComponentRecu<Dragable>();
                if (dragable != null)
                {
                    dragable.m_BornBox = m_BornBox;
                }
            }
            Slot.SetActive(false);
            sequenceMain.AddAction(new ActionInsertAction(() =>
            {
                return ActionEject(NP);
            }));
            return sequenceMain;
        }

        private ActionBase ActionEject(GameObject ejected)
        {
            var sequenceMain = new ActionSerie();

            // The ejected object starts at the eject point with Z forced to 0 and zero scale. In
            // parallel, it grows to full size in 0.3 s and rises 2 units while moving 0.2 toward
            // negative Z in 0.35 s.
            Vector3 InitPos = m_EjectPoint.transform.position;
            InitPos.z = 0;
            ejected.transform.position = InitPos;
            ejected.transform.localScale = Vector3.zero;
            SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 1.0f, false);

            ActionInterpolate ActIntScl = new ActionInterpolate(Ease.QuadOutIn, 0, 1, 0.3f);
            ActIntScl.m_UpdateValue += () => { ejected.transform.localScale = Vector3.one * ActIntScl.GetValue(); };

            Vector3 EndPos = InitPos + new Vector3(0, 2f, -0.2f);
            ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(Ease.QuadOutIn, InitPos, EndPos, 0.35f);
            ActIntV.m_UpdateValue += () => { ejected.transform.position = ActIntV.GetValue(); };

            var actDel = new ActionDelegate();
            // Once the object has landed, it is registered with every Trash found in the scene at
            // that moment.
            actDel.StartActionEvent += () => { foreach (var trash in FindObjectsOfType<Poubelle.Trash>()) { trash.RegisterGO(ejected); } };

            ActionParallel anim_parr = new ActionParallel();
            anim_parr.AddAction(ActIntScl);
            anim_parr.AddAction(ActIntV);

            sequenceMain.AddAction(anim_parr);
            sequenceMain.AddAction(actDel);
            return sequenceMain;
        }

        private ActionBase MoveUnits(NumBox.Box _bx1, NumBox.Box _bx2)
        {
            var sequenceMain = new ActionSerie();

            // Hides the source units, gives the target box the same count and hides its new units
            // as well; 7 units in the source give the target a value of 7.
            var LGO1 = _bx1.GetFilledSpot();
            LGO1.ForEach(GO => { GO.SetActive(false); });
            _bx2.SetValue(LGO1.Count);
            var LGO2 = _bx2.GetFilledSpot();
            LGO2.ForEach(GO => { GO.SetActive(false); });

            ActionParallel act_parr = new ActionParallel();

            var del = new ActionDelegate();
            // When started, the target units reappear at the source positions, and each slides
            // over 1.25 s to the spot captured below as its end position. The sound plays only if
            // something moves. LGO2 is indexed by LGO1's indices, so the target needs at least as
            // many filled spots.
            del.StartActionEvent += () =>
            {
                if (LGO2.Count > 0) { SoundMgr.PlaySoundOnCam("Sounds/SlideEffect", 1.0f, false); }
                LGO2.ForEach(GO => GO.SetActive(true));
                for (int i = 0; i < LGO1.Count; i++)
                {
                    var GO1 = LGO1[i];
                    LGO2[i].transform.position = GO1.transform.position;
                }
            };
            act_parr.AddAction(del);

            for (int i = 0; i < LGO1.Count; i++)
            {
                var GO1 = LGO1[i];
                var GO2 = LGO2[i];
                Vector3 startVec3 = GO1.transform.position;
                Vector3 endVec3 = GO2.transform.position;
                ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(Ease.BackInOut, startVec3, endVec3, 1.25f);
                ActIntV.m_UpdateValue += () => { GO2.transform.position = ActIntV.GetValue(); };
                act_parr.AddAction(ActIntV);
            }
            sequenceMain.AddAction(act_parr);
            return (sequenceMain);
        }

        private void Remove_LL(int _value)
        {
            int iVal = GetInternalValue();
            // Never goes below 0: removing 3 from 2 gives 0.
            iVal = Mathf.Max(iVal - _value, 0);
            SetValue_LL(iVal);
        }

        public void SetSmartMode(bool _value)
        {
            // Passes down the chain of next boxes before lighting this box's ampoule, so a call on
            // the first box covers the whole chain.
            if (m_NextNumBox != null)
            {
                m_NextNumBox.SetSmartMode(_value);
            }
            m_Ampoule.SetOn(_value);
        }

        public override void SetCloseDoor(bool _value)
        {
            // The base door change runs first, then the same value goes to each following box in
            // turn.
            base.SetCloseDoor(_value);
            if (m_NextNumBox != null)
            {
                m_NextNumBox.SetCloseDoor(_value);
            }
        }

        public void HideSmartModeSwitch() { m_Ampoule.HideSwitch(); }

        public void HideCompteur(bool _value)
        {
            m_CompteurIsHide = _value;
            // The cover object hides the counter; ToggleCompteur flips the stored flag rather than
            // reading the cover's state.
            m_CacheCpt.SetActive(_value);
        }
        public void ToggleCompteur() { HideCompteur(!m_CompteurIsHide); }

        public bool LevierDoorsIsDown() { return m_LevierDoors.IsOn; }

        public void SetNextBox(NumBox100 _NumBox)
        {
            // Links both directions and chains the pipe boxes in the same order.
            m_NextNumBox = _NumBox;
            _NumBox.precedentNumBox = this;
            m_PipeBox.m_NextBox = _NumBox.m_PipeBox;
        }

        public IControllerToken AttachController(IController controller)
        {
            IControllerToken controllerToken = null;
            // Returns null and adds nothing while any live token exists, so only one controller
            // can hold the box at a time.
            if (!IsLocked)
            {
                controllerToken = new ControllerToken(this, controller);
                controllerTokens.Add(controllerToken);
                controllerToken.onControlReleased += RemoveToken;
            }
            return controllerToken;
        }

        void RemoveToken(ControllerToken token)
        {
            controllerTokens.Remove(token);
            token.onControlReleased -= RemoveToken;
        }

        public void ReleaseControllable(IControllable controllable)
        {
            // Only raises the event; tokens are removed through their own release callback,
            // subscribed in AttachController.
            onReleaseControllable?.Invoke(controllable, this);
        }
    }
    /// <summary>
    /// Touch button bound in Init to one hundreds stack; the flag chooses between add and remove.
    /// </summary>
    public class NumBox100ButtonHundred : Touchable
    {
        NumBox100ListHundred m_NumBox100List;
        bool m_IsAddHundred;

        public void Init(NumBox100ListHundred _NumBox100List, bool _IsAddHundred)
        {
            m_NumBox100List = _NumBox100List;
            m_IsAddHundred = _IsAddHundred;
        }

        public override void OnTouchDown()
        {
            if (m_IsAddHundred)
            {
                m_NumBox100List.AddHundred();
            }
            else
            {
                m_NumBox100List.RemoveHundred();
            }
        }
    }
    /// <summary>
    /// Holds the cloned full-100 images, each counting 100 in GetValue. Add and remove requests are
    /// queued as actions on this class's own ActionMgr, which NumBox100.Update advances.
    /// </summary>
    public class NumBox100ListHundred
    {
        public NumBox100 m_NumBox100;
        public List<GameObject> m_LHundredFull = new List<GameObject>();
        public GameObject m_ImageFull100;
        public Vector3 m_InBoxPosition;
        public Vector3 m_InBoxScale;
        public Vector3 m_InListScale = new Vector3(.45f, .45f, 1);
        ActionMgr m_ActionMgr = new ActionMgr();
        public void Init(NumBox100 _NumBox100, GameObject _ImageFull100)
        {
            m_NumBox100 = _NumBox100;
            m_ImageFull100 = _ImageFull100;
            // The image's local pose in the box is saved as the start pose for the fly-out
            // animation.
            m_InBoxPosition = _ImageFull100.transform.localPosition;
            m_InBoxScale = _ImageFull100.transform.localScale;
        }

        public void Update()
        {
            m_ActionMgr.Update();
        }
        public int GetValue()
        {
            return (m_LHundredFull.Count * 100);
        }
        public Vector3 GetPositionInList(int _which)
        {
            // Lays hundreds out five per row, 0.3 apart, with each row 0.3 lower and each column
            // 0.03 lower. For example, index 7 gives x 15.6 and y 5.64.
            Vector3 RetPos = new Vector3(15f, 6f, -5.5f);
            RetPos.x += (_which % 5) * .3f;
            RetPos.y -= (_which / 5) * .3f + (_which % 5) * .03f;
            return (RetPos);
        }
        public void AddHundred()
        {
            var Act = new ActionAddHundred(this);
            m_ActionMgr.Add(Act);
        }
        public void RemoveHundred()
        {
            var Act = new ActionRemoveHundred(this);
            m_ActionMgr.Add(Act);
        }
    }

    public class ActionAddHundred : ActionBase
    {
        NumBox100ListHundred m_BoxListHundred;
        ActionInterpolateVec3 m_ActionMove;
        ActionInterpolateVec3 m_ActionScale;
        int m_IdxInList;
        public ActionAddHundred(NumBox100ListHundred _BoxListHundred)
        {
            m_BoxListHundred = _BoxListHundred;
        }
        public override void StartAction()
        {
            // Clones the full image under the same parent at its pose, appends it and keeps its
            // index. Moves and scales from the in-box pose to the list slot and list scale, each
            // over 0.75 s with BackOut. The box units drop to 0 at once, so the total stays the
            // same.
            GameObject clone = GameObject.Instantiate(m_BoxListHundred.m_ImageFull100);
            clone.transform.parent = m_BoxListHundred.m_ImageFull100.transform.parent;
            clone.transform.localPosition = m_BoxListHundred.m_ImageFull100.transform.localPosition;
            clone.transform.localScale = m_BoxListHundred.m_ImageFull100.transform.localScale;
            clone.SetActive(true);
            m_BoxListHundred.m_LHundredFull.Add(clone);
            m_IdxInList = m_BoxListHundred.m_LHundredFull.Count - 1;
            Vector3 EndPos = m_BoxListHundred.GetPositionInList(m_IdxInList);

            m_ActionMove = new ActionInterpolateVec3(Ease.BackOut, m_BoxListHundred.m_InBoxPosition, EndPos, 0.75f);
            m_ActionScale = new ActionInterpolateVec3(Ease.BackOut, m_BoxListHundred.m_InBoxScale, m_BoxListHundred.m_InListScale, 0.75f);

            m_ActionMove.StartAction();
            m_ActionScale.StartAction();

            m_BoxListHundred.m_NumBox100.EmptyBoxForHundred();
            base.StartAction();
        }
        public override bool Update_LL()
        {
            bool res = false;
            // Reports the OR of both sub-actions' results and writes their current values to the
            // clone each frame.
            res |= m_ActionScale.Update_LL();
            res |= m_ActionMove.Update_LL();
            m_BoxListHundred.m_LHundredFull[m_IdxInList].transform.localScale = m_ActionScale.GetValue();
            m_BoxListHundred.m_LHundredFull[m_IdxInList].transform.localPosition = m_ActionMove.GetValue();
            return (res);
        }
    }
}
