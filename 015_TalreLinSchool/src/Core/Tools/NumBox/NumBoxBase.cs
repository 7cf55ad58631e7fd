/*
 * Represents a quantity as a row of boxes holding up to ten units each, laid out along x under a
 * root, the last one holding any remainder. Setting a value resizes the box list, fills the slots
 * and raises the value events; in quiz mode entries go to a separate quiz field while SetValue
 * only sizes the boxes. Each frame, full boxes animate their doors shut while door closing is on,
 * and with concatenation also on, closed boxes slide onto the first one at a time and merge into
 * it. Turning either option off, or lowering the value below the merged amount, undoes the merge.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Zenject;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;
using TalreLin.School.Core.TagIcons;
using TalreLin.School.Core.Valuables.Scripts;


namespace TalreLin.School.Core.Tools.NumBox
{
    public class NumBoxBase : ValuableQuiz, IPipePlugable
    {

        [SerializeField]
        protected string m_BoxType = "";
        public string BoxType
        {
            get
            {
                return m_BoxType;
            }
        }

        [SerializeField]
        NumBoxBase m_NumBoxPrefab;
        public GameObject m_RootBox;
        /// <summary>
        /// Set from IntValue just before the stored value changes in quiz-mode SetValue; NumBox
        /// reads it for its first lever state.
        /// </summary>
        public int m_ForcedValue = -1;
        public List<Box> m_lBox = new List<Box>();
        protected bool m_IsFull = false;
        protected ActionMgr m_ActMgr = new ActionMgr();
        protected ActionMgr m_ActMgrDoors = new ActionMgr();
        public bool m_Mode;
        /// <summary>
        /// When true, SetValue_LL and Add work on m_QuizVal, leaving m_Value as the value the boxes
        /// were sized for.
        /// </summary>
        public bool m_QuizMode = false;
        protected int m_QuizVal = 0;
        [SerializeField]
        protected Box m_BxPrefab;
        public BoxCollider m_BxCol;
        public bool m_CloseDoor = false;
        public bool m_ConcatenBox;
        /// <summary>
        /// Offset added to every box except the first; it is non-zero while a merge slide runs,
        /// which keeps UpdateBoxes from queueing a second one.
        /// </summary>
        protected Vector3 m_DecalPos = Vector3.zero;
        /// <summary>
        /// Number of boxes merged into the first box; each stands for ten units, so the display and
        /// box-count arithmetic subtract it.
        /// </summary>
        protected int m_NbrFull;

        public float m_BoxXStep = 2.5f;
        public bool m_ComputePos = true;

        public Action<Box> m_OnConcat;
        public Action m_OnUnConcat;
        /// <summary>
        /// Merge animation currently queued, kept so UnConcactBoxes can cancel it.
        /// </summary>
        protected ActionBase m_ActConcat = null;

        protected bool m_UnitBlocked = false;
        public bool UnitBlocked
        {
            get
            {
                return m_UnitBlocked;
            }
        }

        public string UnitName
        {
            get
            {
                return m_UnitName;
            }
        }
        [Inject]
        protected TagIconBundle m_TagIcoBk;

        public List<T> GetLBox<T>()
        where T : Box
        {
            // The lambda yields null for any box that is not a T.
            return ListExtension.ConvertList(m_lBox, (Box Bx) => { return Bx as T; });
        }

        void Awake()
        {
            m_ActMgr.Start();
            m_ActMgrDoors.Start();
        }

        void Start()
        {
            Init();
        }

        protected virtual void Init()
        {
            ComputeLBox(IntValue, true);
        }

        void Update()
        {
            if (m_BxCol != null)
            {
                // A zero or NaN collider width forces a rebuild, which refits the collider.
                if (m_BxCol.size.x == 0 || float.IsNaN(m_BxCol.size.x))
                {
                    ComputeLBox(IntValue, true);
                }
            }
            UpdateDoors();
            UpdateBoxes();
            m_ActMgr.Update();
            m_ActMgrDoors.Update();
        }

        protected void UpdateBoxes()
        {
            // Merging needs both closed doors and concatenation; otherwise any merge is undone on
            // every frame.
            if (m_CloseDoor && m_ConcatenBox)
            {
                int NbrClose = 0;
                for (int i = 0; i < m_lBox.Count; i++)
                {
                    if (m_lBox[i].IsClosed())
                    {
                        NbrClose++;
                    }
                }
                // Needs at least two closed boxes; box 1 is slid onto box 0, e.g. after one merge
                // box 0 displays 2.
                if (m_DecalPos.x == 0 && NbrClose > 1 && (NbrClose - 1) > 0)
                {
                    m_ActConcat = ActConcatBx(m_lBox[1]);
                    m_ActMgr.Add(m_ActConcat);
                }
            }
            else
            {
                // Runs every frame while merging is off; apart from repositioning it only acts
                // when a merge is pending or done.
                UnConcactBoxes();
            }
        }

        private void UnConcactBoxes()
        {
            bool Changed = false;
            if (m_ActConcat != null)
            {
                m_ActMgr.Remove(m_ActConcat);
                m_ActConcat = null;
                Changed = true;
            }
            m_DecalPos = Vector3.zero;
            if (m_NbrFull > 0)
            {
                Changed = true;
                // Zeroed before SetValue, so SetValue_LL does not come back here and ComputeLBox
                // recreates the merged boxes.
                m_NbrFull = 0;
                m_lBox[0].SetDisplayValue(1);
                SetValue((int)m_Value);
                // Pending door animations are dropped and each full box is closed by a direct
                // call.
                m_ActMgrDoors.Clear();
                for (int i = 0; i < m_lBox.Count; i++)
                {
                    if (m_lBox[i].m_Value == 10)
                    {
                        m_lBox[i].CloseDoor();
                    }
                }
            }
            if (m_ComputePos)
            {
                ComputeLBoxPos();
            }
            if (Changed)
            {
                if (m_OnUnConcat != null)
                {
                    // Listeners hear of the undo only when a merge was pending or done.
                    m_OnUnConcat();
                }
            }
        }

        protected ActionBase ActConcatBx(Box _bx)
        {
            ActionSerie Act = new ActionSerie();
            // Set at once, before the animation first updates, so the next UpdateBoxes sees a
            // non-zero offset and queues no second merge.
            m_DecalPos.x = -0.01f;
            // Over a duration of 1 the offset goes to minus one box step, sliding every box after
            // the first left until box 1 lies on box 0.
            ActionInterpolate ActInt = new ActionInterpolate(Ease.Linear, -0.01f, -m_BoxXStep, 1, null);
            ActInt.m_UpdateValue += delegate ()
            {
                m_DecalPos.x = ActInt.GetValue();
                ComputeLBoxPos();
            };
            Act.AddAction(ActInt);
            Act.AddAction(delegate ()
            {
                ConcatBox(_bx);
                m_DecalPos.x = 0;
                m_ActConcat = null;
            });
            return Act;
        }

        protected void ConcatBox(Box _bx)
        {
            Box Bx = _bx;
            m_lBox.Remove(Bx);
            Bx.transform.parent = null;
            // The box is already out of the list, so display and count arithmetic now rely on this
            // counter.
            m_NbrFull++;
            if (m_OnConcat != null)
            {
                // Listeners get the box before it is destroyed.
                m_OnConcat(Bx);
            }
            Destroy(Bx.gameObject);
            // The first box displays how many tens it holds, e.g. 2 after one merge.
            m_lBox[0].SetDisplayValue(m_NbrFull + 1);
            ComputeBoxCol();
            if (m_OnRenderChanged != null)
            {
                m_OnRenderChanged();
            }
        }

        protected void UpdateDoors()
        {
            for (int i = 0; i < m_lBox.Count; i++)
            {
                Box _bx = m_lBox[i];
                UpdateBoxDoor_LL(ref _bx);
            }
        }

        protected void UpdateBoxDoor_LL(ref Box _bx)
        {
            Box Bx = _bx;
            // With door closing on, only full boxes close and partly filled ones reopen; with it
            // off every closed door is opened.
            if (m_CloseDoor)
            {
                if (Bx.m_Value == 10 && Bx.DoorState == BoxDoorState.Open)
                {
                    m_ActMgrDoors.Add(CloseDoor_LL(ref Bx));
                }
                if (Bx.m_Value < 10 && Bx.DoorState == BoxDoorState.Close)
                {
                    m_ActMgrDoors.Add(OpenDoor_LL(ref Bx));
                }
            }
            else
            {
                if (Bx.DoorState == BoxDoorState.Close)
                {
                    m_ActMgrDoors.Add(OpenDoor_LL(ref Bx));
                }
            }
        }

        protected ActionBase SclaleDoor_LL(ref Box _bx, float _start, float _end)
        {
            ActionSerie Act = new ActionSerie();
            Box Bx = _bx;
            // Closing runs the door scale from 0.01 to 1 and opening from 0.99 to 0, each over
            // 0.25 with a QuadIn curve.
            ActionInterpolate ActInt = new ActionInterpolate(Ease.QuadIn, _start, _end, 0.25f, null);
            ActInt.m_UpdateValue += delegate ()
            {
                float V = ActInt.GetValue();
                Bx.ScaleDoor(V);
            };
            Act.AddAction(ActInt);
            return Act;
        }

        protected ActionBase CloseDoor_LL(ref Box _bx)
        {
            return SclaleDoor_LL(ref _bx, 0.01f, 1.0f);
        }

        protected ActionBase OpenDoor_LL(ref Box _bx)
        {
            return SclaleDoor_LL(ref _bx, 1 - 0.01f, 0.0f);
        }

        public Box GetCurrentBox()
        {
            int val = 0;
            if (!m_QuizMode)
            {
                val = (int)m_Value;
            }
            else
            {
                val = m_QuizVal;
            }
            return GetBxFromValue(val);
        }

        public override float Value
        {
            get
            {
                if (!m_QuizMode)
                {
                    // In quiz mode Value reports the quiz entry, not the value given to SetValue.
                    return m_Value ;
                }
                return m_QuizVal;
            } 
        }
        public virtual int GetInternalValue() {
            return Mathf.RoundToInt(Value);
        }

        public bool IsFull
        {
            get
            {
                return m_IsFull;
            }
        }

        public void Add(int _V)
        {
            int val = 0;
            if (!m_QuizMode)
            {
                val = (int)m_Value;
            }
            else
            {
                val = m_QuizVal;
            }
            // Offsets whichever value is active, e.g. a quiz value of 4 plus 3 shows 7.
            SetValue_LL(val + _V);
        }

        public override void SetValue(float _value, float _valueMax = -1)
        {
            // m_LChild is emptied and ends each call holding only this object.
            m_LChild.Clear();
            if (!m_QuizMode)
            {
                m_Value = _value;
                SetValue_LL(IntValue);
                if (m_OnValueChange != null)
                {
                    // SetValue_LL has already raised m_OnValueChange, so in normal mode listeners
                    // receive the value a second time here.
                    m_OnValueChange(Mathf.RoundToInt(Value));
                }
            }
            else
            {
                // The boxes are sized for the new value but not filled, and m_QuizVal is left
                // unchanged.
                m_ForcedValue = IntValue;
                m_Value = _value;
                ComputeLBox((int)m_Value);
            }
            m_LChild.Add(this.gameObject);
        }

        public override List<GameObject> GetSubChilds()
        {
            List<GameObject> F = new List<GameObject>();
            for (int i = 0; i < m_lBox.Count; i++)
            {
                F.AddRange(m_lBox[i].GetFilledSpot());
            }
            return F;
        }

        public void SetMax(int _value)
        {
            m_ValueMax = _value;
        }

        protected void SetValue_LL(int _value)
        {
            int val = 0;
            if (!m_QuizMode)
            {
                m_Value = _value;
                val = (int)m_Value;
            }
            else
            {
                val = m_QuizVal = _value;
            }
            // A lowered value undoes the merge first, e.g. with two merged tens (30 counted in the
            // first box) a value of 25 triggers it.
            if (m_NbrFull > 0 && val < (m_NbrFull + 1) * 10)
            {
                UnConcactBoxes();
            }
            if (!m_QuizMode)
            {
                // In quiz mode the box count stays as SetValue sized it, so only the slots change.
                ComputeLBox(val);
            }
            Display(val);
            if (m_OnValueChange != null)
            {
                m_OnValueChange(Mathf.RoundToInt(Value));
            }
            if (m_OnValueChangeVlb != null)
            {
                m_OnValueChangeVlb(this);
            }
        }

        public override void Reset()
        {
            m_UnitBlocked = false;
            m_UnitName = "";
            m_QuizVal = 0;
            // The merge is undone before the slots are cleared, since undoing it redraws them.
            UnConcactBoxes();
            ClearBoxs();
            base.Reset();
        }

        protected void Display(int _value)
        {
            ClearBoxs();
            float V = _value;
            // Example: 23 with nothing merged fills boxes 0 and 1 with 10 and box 2 with 3; with
            // one merged ten, box 0 gets 10 and box 1 gets 3.
            int Nbr10 = NbrV(ref V, 10);
            // Merged tens are counted by the first box's display value, so they take no box of
            // their own.
            Nbr10 = Nbr10 - m_NbrFull;
            for (int i = 0; i < Nbr10; i++)
            {
                // Reports the state when there are fewer boxes than full tens to fill.
                BugFix.ReportIf(i >= m_lBox.Count, "NumBoxBase.Display outOfRange val:" 
                                + _value.ToString() + " go:" 
                                + gameObject.name + " idx:" 
                                + i.ToString() 
                                + "  boxesC:" 
                                + m_lBox.Count.ToString()
                                + "  Nbr10:"
                                + Nbr10.ToString()
                                + "  m_NbrFull:"
                                + m_NbrFull.ToString());
                m_lBox[i].SetValue(10);
            }

            if (V > 0)
            {
                GetBxFromValue(_value).SetValue((int)V);
            }
        }

        public void ForceValue(int _value)
        {
            SetValue_LL(_value);
        }

        protected void ClearBoxs()
        {
            for (int i = 0; i < m_lBox.Count; i++)
            {
                m_lBox[i].ClearSlot();
            }
        }

        public override void SetAnswer(ValuableBase _vlb)
        {
            m_VlbAnswer = _vlb;
            if (m_OnNewAnswerVlb != null)
            {
                m_OnNewAnswerVlb(_vlb);
            }
        }

        /// <summary>
        /// Integer-divides _value by _v, leaves the remainder in _value and returns the quotient;
        /// zero or negative input returns 0 and stays unchanged. Example: 23 by 10 returns 2 and
        /// leaves 3.
        /// </summary>
        protected int NbrV(ref float _value, float _v)
        {
            int Nbr = 0;
            if (_value > 0)
            {
                Nbr = Mathf.FloorToInt(_value / _v);
                if (Nbr > 0)
                {
                    _value = _value - _v * Nbr;
                }
            }
            return Nbr;
        }

        protected virtual void ComputeLBoxPos()
        {
            for (int i = 0; i < m_lBox.Count; i++)
            {
                // Box i sits i steps along x; the first box stays put while the rest move with the
                // merge offset.
                m_lBox[i].transform.localPosition = new Vector3(i * m_BoxXStep, 0, 0);
                if (i > 0)
                {
                    m_lBox[i].transform.localPosition += m_DecalPos;
                }
            }
        }

        public virtual void ComputeLBox(int _value, bool _force = false)
        {
            int bc = m_lBox.Count;
            float v = _value;
            // Box count is full tens minus merged ones, plus one for a remainder, and never below
            // one: 23 needs 3, 20 needs 2, 0 needs 1.
            int nbr10 = NbrV(ref v, 10);
            nbr10 = nbr10 - m_NbrFull;
            if (v > 0)
            {
                nbr10++;
            }
            nbr10 = Mathf.Max(1, nbr10);
            int d = nbr10 - m_lBox.Count;
            if (d > 0)
            {
                for (int i = 0; i < d; i++)
                {
                    // New boxes come from the injected instantiator, go under the root and take
                    // the current unit texture.
                    Box Bx = instantiator.InstantiatePrefabForComponent<Box>(m_BxPrefab);
                    Bx.transform.parent = m_RootBox.transform;
                    Bx.transform.localScale = Vector3.one;
                    Bx.SetUnitTexture(m_TagIcoBk.GetElement(m_UnitName));
                    m_lBox.Add(Bx);
                }
            }
            else if (d < 0)
            {
                d = Mathf.Abs(d);
                for (int i = 0; i < d; i++)
                {
                    // Unity's Destroy only takes effect at the end of the frame, so the tagged box
                    // is still in the scene when the collider is refitted below.
                    m_lBox[m_lBox.Count - 1].gameObject.tag = "DoNotBounds";
                    Destroy(m_lBox[m_lBox.Count - 1].gameObject);
                    m_lBox.RemoveAt(m_lBox.Count - 1);
                }

            }
            // Positions, collider and render listeners are updated only when the count changed or
            // a rebuild is forced.
            if (_force || bc != m_lBox.Count)
            {
                ComputeLBoxPos();
                ComputeBoxCol();
                if (m_OnRenderChanged != null)
                {
                    m_OnRenderChanged();
                }
            }
        }

        protected void ComputeBoxCol()
        {
            if (m_BxCol != null)
            {
                m_BxCol.FitWithRenderer(0.25f, null);
            }
        }

        public Box GetBxFromValue(int _value)
        {
            int Idx = 0;
            // The box holding unit number _value is (value - 1) / 10 minus the merged boxes, e.g.
            // 23 gives 22 / 10 = 2, box 2.
            float V = Mathf.Max(0, _value - 1);
            Idx = NbrV(ref V, 10);
            Idx -= m_NbrFull;
            // For a multiple of ten the next box is taken when one exists: 10 with two boxes gives
            // box 1, while 20 with two boxes stays at box 1.
            if (_value % 10 == 0 && Idx < m_lBox.Count - 1)
            {
                Idx++;
            }
            BugFix.ReportIf((Idx < 0 || Idx >= m_lBox.Count), "NumBoxBase.GetBxFromValue out of range trying to get box from value:" 
                            + _value.ToString()
                            + " on component:"
                            + gameObject.name
                            + "  Idx:"
                            + Idx.ToString()
                            + "  boxesCount:"
                            + m_lBox.Count.ToString()
                            + "  V:"
                            + V.ToString()
                            + "  m_NbrFull:"
                            + m_NbrFull.ToString());
            return m_lBox[Idx];
        }

        public virtual void SetCloseDoor(bool _value)
        {
            // Doors react on the next Update.
            m_CloseDoor = _value;
        }

        public void SetConcat(bool _value)
        {
            m_ConcatenBox = _value;
            // Turning concatenation off undoes any merge at once instead of waiting for Update.
            if (!m_ConcatenBox)
            {
                UnConcactBoxes();
            }
        }

        protected void ChangeUnit()
        {
            Texture2D T = m_TagIcoBk.GetElement(m_UnitName);
            for (int i = 0; i < m_lBox.Count; i++)
            {
                m_lBox[i].SetUnitTexture(T);
            }
        }

        public void SetUnitName(string _name)
        {
            // The unit counts as blocked even when the name is unchanged; textures are reapplied
            // only on a change.
            m_UnitBlocked = true;
            if (_name != m_UnitName)
            {
                m_UnitName = _name;
                ChangeUnit();
            }
        }

        public List<NumBoxBase> Split()
        {
            List<NumBoxBase> List = new List<NumBoxBase>();
            Transform Parent = transform.parent;
            // Each box after the first becomes a new number box with that box's value at its world
            // position, under this box's parent. Example: 23 gives new boxes of 10 and 3 and
            // leaves this at 10; with one ten merged, boxes 10 and 3 leave this at 20.
            for (int i = 1; i < m_lBox.Count; i++)
            {
                NumBoxBase numbx = instantiator.InstantiatePrefabForComponent<NumBoxBase>(m_NumBoxPrefab);
                numbx.transform.SetParent(Parent);
                numbx.SetValue(m_lBox[i].m_Value);
                numbx.transform.position = m_lBox[i].transform.position;
                List.Add(numbx);
            }
            // The first box's value is read before SetValue rebuilds the boxes.
            SetValue(m_lBox[0].m_Value + m_NbrFull * 10);
            return List;
        }

        public NumBoxBase SplitUnit()
        {
            NumBoxBase numbx = null;
            // Only values above 10 with a remainder split: the last box's units go to a new box at
            // its position, e.g. 23 keeps 20 here and the new box gets 3; otherwise null is
            // returned.
            if (IntValue > 10 && IntValue % 10 != 0)
            {
                Transform Parent = transform.parent;
                int V = m_lBox[m_lBox.Count - 1].m_Value;
                numbx = instantiator.InstantiatePrefabForComponent<NumBoxBase>(m_NumBoxPrefab);
                numbx.transform.SetParent(Parent);
                numbx.SetValue(V);
                numbx.transform.position = m_lBox[m_lBox.Count - 1].transform.position;

                SetValue(IntValue - V);
            }
            return numbx;
        }

        public virtual void PlugInPipe()
        {
            // Disable "concatenate" function 
            SetConcat(false);
        }
    }
}
