/*
 * Shows a horizontal number line made of boxes of ten slots, fills slots to display a run of
 * values and empties them with an animation. SetRange sizes the box list to the range, lays the
 * boxes out with m_BoxGap between them and labels every tenth value. SetValue_LL records the
 * displayed values in m_LValue and fills the boxes through FillBox. Box and slot lookups are
 * 1-based, so values 1 to 10 are box 0. Animated work runs through m_ActMgr, EmptyLine does
 * nothing while m_IsFilling or m_IsEmptying is set, and scrolling is passed to RootNbrLine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.NbrLineD
{
    public class NbrLine : MonoBehaviour,TalreLin.School.Core.Valuables.Scripts.IValuable, IUnitable, ITaggeable
    {
        [Inject]
        IInstantiator instantiator;

        [SerializeField]
        private RootNbrLine m_RootNbr;
        public Box10NbrLine m_BxPrefab;
        public List<Box10NbrLine> m_LBox = new List<Box10NbrLine>();
        public float m_BoxGap = 1;

        public GameObject m_RootBox;

        public RendererAnchor m_RA;

        public Action m_OnValueChange;
        public Action m_OnEmptyBox;
        public EventVoid m_EvtEmptyBox;
        [SerializeField]
        private GameObject m_SpotTagPrefab;

        [SerializeField]
        private Texture2D m_UnitTex;

        [SerializeField]
        private GameObject m_Repere50;
        [SerializeField]
        private GameObject m_Repere100;

        public Action m_OnRefresh;
        public UnityEngine.Events.UnityEvent m_EvtRefresh;
        [SerializeField]
        private AudioClip m_EmptySound;
        protected int decimalPrecision;
        public int m_ValueTest;
        public virtual int DecimalPrecision
        {
            get
            {
                return decimalPrecision;
            }

            set
            {
                decimalPrecision = value;
            }
        }
        Vector2 m_Range = new Vector2(0, 100);
        private Dictionary<int, GameObject> m_DSpotTag = new Dictionary<int, GameObject>();

        private List<int> m_LValue = new List<int>();
        private List<int> m_LGraduation = new List<int>();

        private List<GameObject> m_RepereList = new List<GameObject>();

        public string m_UnitName = "";

        public Touchable m_Tch;

        private float m_CurrentValue = 0;

        [SerializeField]
        private GameObject m_Explosion;

        [SerializeField]
        private GameObject m_MarkOneModel;

        [SerializeField]
        private GameObject m_MarkOne;

        public bool m_IsFilling;
        public bool m_IsEmptying;
        #region DECLARE FCT


        #endregion
        public float Value
        {
            get
            {
                return m_CurrentValue;
            }
        }
        public int IntValue
        {
            get
            {
                return Mathf.RoundToInt(m_CurrentValue);
            }
        }
        public List<int> LValue
        {
            get
            {
                return m_LValue;
            }
        }
        public float CurrentValue
        {
            get
            {
                return m_CurrentValue;
            }
        }
        public Vector2 m_RangeTest = Vector2.zero; 

        private ActionMgr m_ActMgr = new ActionMgr();

        /// <summary>
        /// Notifies both the code listeners and the Inspector event. The animated empty calls this
        /// as its last step.
        /// </summary>
        public void Refresh()
        {
            if (m_OnRefresh != null)
                m_OnRefresh();
            if (m_EvtRefresh != null)
                m_EvtRefresh.Invoke();
        }

        // Use this for initialization
        void Start()
        {
            // SetRange builds the boxes for the default range 0 to 100 before the labels are
            // written.
            m_ActMgr.Start();
            SetRange(m_Range);
            Graduate();
        }

        /// <summary>
        /// A positive value moves the line towards +x in world space, and RootNbrLine then clamps
        /// the result.
        /// </summary>
        public void Drag(float _value)
        {
            m_RootNbr.DragX(_value);
        }

        /// <summary>
        /// Toggles a marker on the slot under the current touch, and a second tap on the same value
        /// removes it. Values from 0 to Range() are accepted, and 0 maps to the same slot as 1.
        /// </summary>
        private void TagSpot()
        {
            Vector3 tchPos = m_Tch.GetMyTouchPosition();
            tchPos = Camera.main.ScreenToWorldPoint(tchPos);
            int val = GetValueFromWorldPos(tchPos);
            if (val >= 0 && val < Range() + 1)
            {
                if (m_DSpotTag.ContainsKey(val))
                {
                    Destroy(m_DSpotTag[val]);
                    m_DSpotTag.Remove(val);
                }
                else
                {
                    GameObject sptTg = instantiator.InstantiatePrefab(m_SpotTagPrefab);
                    GameObject slt = GetSlot(val);
                    // The tag is placed just in front of the slot and then moved up to the slot's
                    // parent. Assigning transform.parent keeps the world position, so the tag
                    // stays over the slot.
                    sptTg.transform.parent = slt.transform;
                    sptTg.transform.localPosition = new Vector3(0, 0, 0.01f);
                    sptTg.transform.parent = slt.transform.parent;
                    m_DSpotTag.Add(val, sptTg);
                }
            }

        }

        // Update is called once per frame
        void Update()
        {
            // Arrow keys scroll the line by one world unit per second: left moves it towards +x
            // and right towards -x.
            m_ActMgr.Update();
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                Drag(Time.deltaTime);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                Drag(-Time.deltaTime);
            }
        }


        /// <summary>
        /// Clears the slots of every box without touching m_LValue or m_CurrentValue.
        /// </summary>
        public void ClearBoxs()
        {
            for (int i = 0; i < m_LBox.Count; i++)
            {
                m_LBox[i].ClearSlot();
            }
        }

        #region SetValues_LowLevel
        // SET VALUE
        void SetValue_LL(int _value)
        {
            // Clamps to 0..Range() and fills from 0, so with a range of 0 to 100 a value of 120
            // shows 100. A value of 0 also clears the unit name.
            float clampedVal = Mathf.Clamp(_value, 0, Range());

            Display_LL(0, Mathf.RoundToInt(clampedVal));
            if (clampedVal == 0)
            {
                m_UnitName = "";
            }
            m_CurrentValue = clampedVal;

            if (m_OnValueChange != null)
                m_OnValueChange();
        }

        /// <summary>
        /// Shows the values _start to _end - 1 as filled slots. The start is clamped to 0 and the
        /// end to the box capacity rather than to Range(), so with 10 boxes the end is at most 100.
        /// m_CurrentValue becomes the end, not the number of values: 7 to 23 gives 23.
        /// </summary>
        public void SetValue_LL(int _start, int _end)
        {
            int v1 = Mathf.Max(0, _start);
            int v2 = Mathf.Min(_end, m_LBox.Count * 10);
            m_CurrentValue = v2;

            if (v2 == 0)
            {
                m_UnitName = "";
            }

            Display_LL(v1, v2);
            if (m_OnValueChange != null)
                m_OnValueChange();
        }
        /// <summary>
        /// EmptyLine must be queued before m_LValue is cleared, because ComputeActEmpty reads
        /// m_LValue while it builds its steps. Setting m_IsEmptying afterwards blocks further
        /// EmptyLine calls until the queued empty's last step clears the flag, while the value and
        /// unit name are reset at once.
        /// </summary>
        public void Reset()
        {
            m_ActMgr.Clear();
            m_IsFilling = false;
            m_IsEmptying = false;
            EmptyLine();
            m_IsEmptying = true;
            m_CurrentValue = 0;
            m_LValue.Clear();
            m_UnitName = "";
        }
        #endregion

        #region EmptyLine

        //EMPTY ALL
        public void EmptyLine()
        {
            // Queues, in order, a scroll halfway back to the start, the slot-by-slot empty and a
            // Refresh. m_IsEmptying is set only once the empty step itself starts, and it is
            // cleared at its end.
            if (!m_IsFilling && !m_IsEmptying)
            {
                ActionSerie emptySerie = new ActionSerie();

                emptySerie.AddAction(ComputeActRewind());
                emptySerie.AddAction(ComputeActEmpty());
                emptySerie.AddAction(() => { Refresh(); });

                m_ActMgr.Add(emptySerie);
            }
        }
        void EmptyLine_LL()
        {
            // Clears the slots and values, notifies the empty listeners, then destroys every spot
            // tag before the dictionary is cleared.
            ClearBoxs();
            m_LValue.Clear();
            if (m_OnEmptyBox != null)
                m_OnEmptyBox();
            if (m_EvtEmptyBox != null)
                m_EvtEmptyBox.Invoke();

            foreach (int key in m_DSpotTag.Keys)
            {
                if (m_DSpotTag[key] != null)
                    Destroy(m_DSpotTag[key]);
            }

            m_DSpotTag.Clear();
        }

        #endregion

        /// <summary>
        /// Make the nbrLine Display the values
        /// SAME AS DISPLAY
        /// </summary>
        /// <param name="_start"></param>
        /// <param name="_end"></param>
        public void SetValueRange(int _start, int _end)
        {
            SetValue_LL(_start, _end);

        }
        /// <summary>
        /// Set the range of the nbr line
        /// IE if 0-100, the line start to 0 and end to 100
        /// </summary>
        /// <param name="_range"></param>
        void SetRange_LL(Vector2 _range)
        {
            // Only the width of the range sizes the boxes: 20 to 120 gives the same 10 boxes as 0
            // to 100.
            m_Range = _range;
            ComputeLBox(Range());
            Graduate();
        }

        public int Range()
        {
            // Width of the range, rounded: 0 to 100 gives 100.
            return Mathf.RoundToInt(m_Range.y - m_Range.x);
        }

        public float Size()
        {
            // Local width of all boxes, each 10 units plus one gap: 10 boxes with a gap of 1 give
            // 110. RootNbrLine uses it to limit scrolling.
            return (10 + m_BoxGap) * m_LBox.Count;
        }
        public void SetRange(Vector2 _range)
        {
            SetRange_LL(_range);
        }

        /// <summary>
        /// Set the position of every box
        /// </summary>
        public void ComputeLBoxPos()
        {
            // Box i starts at i * (10 + m_BoxGap), so with a gap of 1 the boxes sit at 0, 11 and
            // 22. The anchor is recomputed after the move, and the line is snapped back to the
            // start.
            for (int i = 0; i < m_LBox.Count; i++)
            {
                m_LBox[i].transform.localPosition = new Vector3(i * (10 + m_BoxGap), 0, 0);
                m_LBox[i].Up();
            }

            m_RA.Compute();

            Rewind_LL();
        }

        public void CreateReperes(int value)
        {
            // Rebuilds the markers placed every 50 values, alternating the 50 and 100 prefabs.
            // Nothing happens unless both prefabs are set.
            if (m_Repere100 == null || m_Repere50 == null)
                return;
            foreach (GameObject repere in m_RepereList)
            {
                Destroy(repere);
            }
            m_RepereList.Clear();

            // (value - 1) / 50 leaves out a marker at the very end: 100 gives one marker, at 50,
            // and 200 gives three, at 50, 100 and 150.
            int nbr = (value - 1) / 50;
            for (int i = 1; i <= nbr; i++)
            {
                // Each marker sits in the middle of the gap after every fifth box: with a gap of 1
                // the first is at 5 * 11 - 0.5 = 54.5.
                Vector3 pos = new Vector3(i * 5 * (10 + m_BoxGap) - (m_BoxGap / 2), 0, 0.5f);
                GameObject prefab = (i % 2 == 0) ? m_Repere100 : m_Repere50;
                GameObject repere = instantiator.InstantiatePrefab(prefab);
                repere.transform.parent = m_RootBox.transform;
                repere.transform.localPosition = pos;
                repere.transform.localScale = new Vector3(0.1f, 3, 1);
                m_RepereList.Add(repere);
            }
        }

        /// <summary>
        /// Rewind to start
        /// </summary>
        void Rewind_LL()
        {
            // Snaps the box root back to x 0 at once and keeps y and z.
            Vector3 pos = m_RootBox.transform.localPosition;
            pos.x = 0;
            m_RootBox.transform.localPosition = pos;
        }

        public bool SlotIsYmpty(int _value)
        {
            // True when _value is one of the displayed values in m_LValue.
            return (m_LValue.Contains(_value));
        }

        /// <summary>
        /// Counts values from _start up to Range() - 1 and stops at the first one in m_LValue. With
        /// 0 to 34 shown, a range of 100 and _start 35 the result is 65; a _start that is already
        /// shown gives 0.
        /// </summary>
        public int CountFreeSlot(int _start)
        {
            int nbr = 0;
            for (int i = _start; i < Range(); i++)
            {
                if (m_LValue.Contains(i))
                {
                    break;
                }
                nbr++;
            }
            return (nbr);
        }

        #region PRIVATE_FUNCTION
        /// <summary>
        /// Resizes the box list to hold _value values by adding boxes at the end or removing the
        /// last ones. The layout is redone only when the count changed, and that also scrolls back
        /// to the start.
        /// </summary>
        void ComputeLBox(int _value)
        {
            CreateReperes(_value);

            int lastCount = m_LBox.Count;
            
            float remainder = _value;
            // boxCount = ceil(value / 10), at least 1. For example 95 gives 9 whole boxes plus 1 for
            // the remaining 5, so 10 boxes.
            int boxCount = NbrV(ref remainder, 10); //Every number needs to fit in a 10 shoebox
            if (remainder > 0)
                boxCount += 1;

            boxCount = Mathf.Max(1, boxCount); //Every number needs to fit in a 10 shoebox            
            int dif = boxCount - m_LBox.Count;
            if (dif > 0)
            {
                for (int i = 0; i < dif; i++)
                {
                    Box10NbrLine box = instantiator.InstantiatePrefabForComponent<Box10NbrLine>(m_BxPrefab);
                    box.transform.parent = m_RootBox.transform;
                    box.transform.localScale = Vector3.one;
                    box.transform.localRotation = Quaternion.identity;
                    m_LBox.Add(box);
                    box.Up();
                    box.SetUnitTexture(m_UnitTex);
                }
            }
            else if (dif < 0)
            {
                dif = Mathf.Abs(dif);
                for (int i = 0; i < dif; i++)
                {
                    // Destroy takes effect only at the end of the frame, so the box is tagged
                    // first and carries "DoNotBounds" for as long as it still exists.
                    m_LBox[m_LBox.Count - 1].gameObject.tag = "DoNotBounds";
                    Destroy(m_LBox[m_LBox.Count - 1].gameObject);
                    m_LBox.RemoveAt(m_LBox.Count - 1);
                }
            }
            if (lastCount != m_LBox.Count)
                ComputeLBoxPos();

            // The mark is made only once and parented inside the first box, which always exists
            // after the Max above.
            if (m_MarkOneModel != null && m_MarkOne == null)
            {
                m_MarkOne = instantiator.InstantiatePrefab(m_MarkOneModel);
                m_MarkOne.transform.parent = m_LBox[0].m_RootBox.transform;
                m_MarkOne.transform.localPosition = new Vector3(0.5f, 0, 0);
            }
        }

        /// <summary>
        /// Returns how many whole _v fit in _value and leaves the remainder in _value: 95 and 10
        /// give 9 with 5 left. Zero or negative input returns 0 and is left unchanged.
        /// </summary>
        int NbrV(ref float _value, float _v)
        {
            int nbr = 0;
            if (_value > 0)
            {
                nbr = Mathf.FloorToInt(_value / _v);
                if (nbr > 0)
                {
                    _value -= _v * nbr;
                }
            }
            return (nbr);
        }

        void Display_LL(int _start, int _end)
        {
            // m_LValue receives _start to _end - 1. The fill loop passes the box of start + 1
            // because box lookup is 1-based, and each FillBox call moves start to the next box
            // edge or to end.
            m_LValue.Clear();

            // Add values in list
            for (int i = _start; i < _end; i++)
            {
                if (!m_LValue.Contains(i))
                    m_LValue.Add(i);
            }
            m_LValue.Sort();

            int start = Mathf.Min(_start, _end);
            int end = Mathf.Max(_start, _end);
            while (start < end)
            {
                FillBox(ref start, end, GetBxFromValue(start + 1));
            }
            // Boxes past the end are shown empty.
            for (int i = (end + 9) / 10; i < m_LBox.Count; i++)
            {
                m_LBox[i].ClearSlot();
            }
        }

        void FillBox(ref int _start, int _end, TalreLin.School.Core.Tools.NumBox.Box _bx)
        {
            int x = _start % 10;
            // x is the slot within the box, and the fill stops at the box's edge. Going from 7 to
            // 23 fills 7-10, then 10-20, then 20-23. A box filled from its first slot is cleared
            // first, so its slots past the end are shown empty.
            int nbr = Mathf.Min(x + (_end - _start), 10);
            _bx.SetValue(x, nbr, x == 0);

            // start moves on by the number of slots filled, so it lands on the next multiple of 10
            // or on _end.
            _start += (nbr - x);
        }

        #endregion

        #region QUESTION


        /// <summary>
        /// Values 1 to 10 map to box 0, 11 to 20 to box 1, and so on. 0 maps to box 0, and values
        /// past the last box map to the last box. 25 gives (25 - 1) / 10, which is box 2.
        /// </summary>
        public Box10NbrLine GetBxFromValue(int _value)//Start at 1
        {
            int boxIndex = 0;
            float clampedVal = Mathf.Max(0, _value - 1);
            boxIndex = NbrV(ref clampedVal, 10);
            boxIndex = Mathf.Min(boxIndex, m_LBox.Count - 1);
            return (m_LBox[boxIndex]);
        }

        /// <summary>
        /// Converts the point to the box root's local x and removes the width of the gaps already
        /// passed, counted by AppUtils.NbrV with one box plus one gap as the step. It then floors
        /// and adds 1, so the first unit of box 0 is value 1.
        /// </summary>
        public int GetValueFromWorldPos(Vector3 _pos)
        {
            Vector3 ldPos = _pos;
            ldPos.z = 0;

            ldPos = m_RootBox.transform.InverseTransformPoint(ldPos);
            float value = ldPos.x;
            float passedGapsWidth = AppUtils.NbrV(ref value, 10 + m_BoxGap) * m_BoxGap;
            return (Mathf.FloorToInt(ldPos.x - passedGapsWidth) + 1);
        }

        public GameObject GetSlot(int _v)
        {
            // The slot is (v - 1) % 10 in the value's box: 25 is slot 4 of box 2.
            return (GetBxFromValue(_v).GetSlot(Mathf.Max(0, _v - 1) % 10));
        }
        public TextMesh GetTxMesh(int _v)
        {
            return (GetBxFromValue(_v).GetTextMesh(Mathf.Max(0, _v - 1) % 10));
        }

        #endregion


        #region ACTION_ALL__GRADUATION

        public ActionBase ComputeActRewind()
        {
            // Built from the root's position at the time of the call: the move goes to half the
            // current x with duration 4 and eases in and out.
            Vector3 initPos = m_RootBox.transform.localPosition;
            initPos.x /= 2;
            return new ActionGoTo(m_RootBox, initPos, 4, VALROVIA.Core.Math.Ease.SineInOut);
        }

        ActionBase ComputeActEmpty()
        {
            // Slots and text meshes are looked up now from m_LValue, so later changes to m_LValue
            // do not affect this serie. The waits shrink as 0.2 / (i + 1)^2, which gives 0.2, 0.05
            // and about 0.022, so the empty speeds up.
            ActionSerie s = new ActionSerie();
            s.AddAction(() => { m_IsEmptying = true; });
            // Empty boxes
            for (int i = 0; i < m_LValue.Count; i++)
            {
                // The +1 is needed because m_LValue holds 0-based values while slot lookup is
                // 1-based: value 0 becomes slot 0 of box 0.
                GameObject GoSlot = GetSlot(m_LValue[i] + 1);
                TextMesh TxM = GetTxMesh(m_LValue[i] + 1);
                ActionDelegate actEmptySlot = new ActionDelegate();

                actEmptySlot.StartActionEvent += () =>
                {
                    if (m_Explosion != null)
                        Instantiate(m_Explosion, GoSlot.transform.position, m_Explosion.transform.rotation);
                    GoSlot.SetActive(false);
                    SoundMgr.PlaySoundOnCam(m_EmptySound, 0.25f);
                    TxM.text = "";
                };

                s.AddAction(actEmptySlot);
                s.AddAction(new ActionWait((0.2f / Mathf.Pow(i + 1, 2))));
            }
            // ClearLists
            s.AddAction(EmptyLine_LL);
            // Runs after EmptyLine_LL has cleared the data. It drops the value, the unit name and
            // the emptying flag, then rewrites the tens labels, some of which were blanked above.
            s.AddAction(() =>
            {
                m_UnitName = "";
                m_CurrentValue = 0;
                m_IsEmptying = false;
                Graduate();
            });

            return (s);
        }

        #endregion

        #region TEXT_GRADUATION
        // Write text
        public List<int> LGraduation
        {
            get
            {
                return (m_LGraduation);
            }
        }


        /// <summary>
        /// Blanks every text mesh, then labels slot 9 of each box with its last value: 3 boxes give
        /// 10, 20 and 30, which are also recorded in m_LGraduation.
        /// </summary>
        public void Graduate()
        {
            m_LGraduation.Clear();

            for (int i = 0; i < m_LBox.Count; i++)
            {
                for (int j = 0; j < m_LBox[i].m_LText.Count; j++)
                {
                    m_LBox[i].m_LText[j].text = "";
                }
            }

            for (int i = 0; i < m_LBox.Count; i++)
            {
                TextMesh t = m_LBox[i].GetTextMesh(9);
                Graduate_LL(t, ((i + 1) * 10).ToString());
                m_LGraduation.Add((i + 1) * 10);
            }
        }

        public void Graduate(int _value)
        {
            // Labels one value's slot. Unlike Graduate(), it does not record the value in
            // m_LGraduation.
            TextMesh t = GetTxMesh(_value);
            Graduate_LL(t, _value.ToString());
        }

        public void Graduate_LL(TextMesh _t, string _v)
        {
            _t.text = _v;
            _t.color = Color.grey;
            _t.characterSize = 4 * 10 / 1000.0f;
        }
        #endregion

        #region ENTRY

        public void SetUnitName(Texture2D _unit)
        {
            // Stores the texture, so boxes that ComputeLBox creates later get it too, and applies
            // it to the current boxes.
            m_UnitTex = _unit;
            for (int i = 0; i < m_LBox.Count; i++)
            {
                m_LBox[i].SetUnitTexture(m_UnitTex);
            }
        }

        #endregion

        #region INTERFACE_FONCTION
        public void SetValue(float _value, float _valueMax = 1000)
        {
            // Rounds and fills from 0 through the clamping SetValue_LL(int, int): 34.6 shows 0 to
            // 34 and sets the value to 35.
            SetValue_LL(0, Mathf.RoundToInt(_value));
        }

        public string GetUnit()
        {
            // m_UnitName is cleared whenever the value reaches 0 or the line is emptied.
            return m_UnitName;
        }

        public List<string> GetLTags()
        {
            return (new List<string>());
        }

        public void ShowMarkOne(bool _b)
        {
            m_MarkOne.SetActive(_b);
        }
        #endregion
    }
}
