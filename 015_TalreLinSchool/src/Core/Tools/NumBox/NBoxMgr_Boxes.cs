
/*
 * Components for a ten-slot counting box with a sliding door and a split, two-column variant. Box
 * fills a contiguous range of slots and keeps a parallel flag list for them. The door is a sprite
 * whose x scale decides whether it is open, in between or closed. The value text and the reper
 * object are shown only while the door is fully closed. BoxDbl reads the same slots as two
 * interleaved columns, even indices on one side and odd on the other, and can show, hide, count or
 * clone one side. BT_DblBox is a two-sprite on/off button.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.NumBox
{
    /// <summary>
    /// Exactly one of the two sprite objects is active once SetState has run. m_IsOn starts true,
    /// but the sprites keep their scene state until SetState or Toggle is first called.
    /// </summary>
    public class BT_DblBox : MonoBehaviour
    {
        [SerializeField] private GameObject m_GOOn; // On sprite
        [SerializeField] private GameObject m_GOOff; // Off sprite

        private bool m_IsOn = true;

        public void SetState(bool _value)
        {
            m_IsOn = _value;
            m_GOOn.SetActive(m_IsOn);
            m_GOOff.SetActive(!m_IsOn);
        }

        /// <summary>
        /// Flips the stored flag rather than reading which sprite is active, so it stays consistent
        /// only while SetState is the sole writer of the sprites.
        /// </summary>
        public void Toggle()
        {
            SetState(!m_IsOn);
        }
    }

    /// <summary>
    /// The member order matches the integer door state (0, 1, 2), which lets DoorState cast
    /// m_DoorState directly.
    /// </summary>
    public enum BoxDoorState { Open, InBetween, Close }

    public class Box : MonoBehaviour
    {
        /// <summary>
        /// The slot objects use indices 0 to 9. Every loop and indexer pairs this list with m_LSLot
        /// by the same index, so both must hold ten entries.
        /// </summary>
        [SerializeField] protected List<GameObject> m_LGOSlot = new List<GameObject>();    // [Size = 10]
        /// <summary>
        /// Filled flags that run parallel to m_LGOSlot. DisplayValue_LL is the only code that sets
        /// them true, and ClearSlot resets all of them.
        /// </summary>
        protected List<bool> m_LSLot = new List<bool> { false, false, false, false, false, false, false, false, false, false };   // [Size = 10]
        public GameObject m_RootBox;

        public GameObject m_Col0; // Left col of the box
        public GameObject m_Col1; // Right col of the box
        /// <summary>
        /// Set by DisplayValue_LL, and true only when the filled span is exactly ten slots.
        /// </summary>
        protected bool m_IsFull;
        public int m_Value;
        public Texture2D m_UnitTexture;
        [SerializeField] protected GameObject m_Door;
        [SerializeField] protected RendererAnchor m_RADoor;
        protected int m_DoorState = 0; // [0: Open, 1: In_Between, 2: Close]

        [SerializeField] protected GameObject m_Reper;

        [SerializeField] protected TextMesh m_TxtValue;
        /// <summary>
        /// The number shown in m_TxtValue. It is kept apart from m_Value and is not changed when
        /// slots are filled.
        /// </summary>
        protected int m_DisplayValue = 1;
        public int DspValue
        {
            get
            {
                return m_DisplayValue;
            }
        }

        public void SetDisplayValue(int _value)
        {
            m_DisplayValue = _value;
            m_TxtValue.text = m_DisplayValue.ToString();
        }

        public BoxDoorState DoorState
        {
            get { return (BoxDoorState)m_DoorState; }
        }
        public bool IsFull
        {
            get
            {
                return m_IsFull;
            }
        }

        public Vector2 m_DoorSize = new Vector2(1, 1);

        /// <summary>
        /// The value is clamped to 0..10, then slots 0 up to it are filled. For example, 12 fills
        /// all ten slots and marks the box full.
        /// </summary>
        public void SetValue(int _value)
        {
            m_Value = Mathf.Clamp(_value, 0, 10);
            DisplayValue_LL(0, m_Value);
        }
        /// <summary>
        /// Fills the span between the two indices in either order. For example, (7, 3) fills slots
        /// 3, 4, 5 and 6 and gives m_Value 4. With _clear false, slots that were already filled
        /// stay on, but m_Value counts only the new span.
        /// </summary>
        public void SetValue(int _start, int _end, bool _clear = true)
        {
            m_Value = Mathf.Abs(_end - _start);
            DisplayValue_LL(_start, _end, _clear);
        }

        /// <summary>
        /// Checked every frame, so the value text appears only while the door is fully closed,
        /// whatever path changed m_DoorState.
        /// </summary>
        private void Update()
        {
            if (!m_TxtValue.gameObject.activeInHierarchy && m_DoorState == 2)
                m_TxtValue.gameObject.SetActive(true);
            if(m_TxtValue.gameObject.activeInHierarchy && m_DoorState != 2)
                m_TxtValue.gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts the texture on each slot's first child Renderer, through the material returned by
        /// GetMat. Every slot needs such a child.
        /// </summary>
        public void SetUnitTexture(Texture2D _tex)
        {
            m_UnitTexture = _tex;
            for (int i = 0; i < m_LGOSlot.Count; ++i)
                m_LGOSlot[i].GetComponentInChildren<Renderer>().GetMat().mainTexture = m_UnitTexture;
        }

        #region Slot

        /// <summary>
        /// The end index is exclusive, and both indices must lie in 0..10 because the loop indexes
        /// the lists directly. m_Value is recomputed here after ClearSlot zeroes it.
        /// </summary>
        protected void DisplayValue_LL(int _startIdx, int _endIdx, bool _clear = true)
        {
            if (_clear) ClearSlot();

            int st = Mathf.Min(_startIdx, _endIdx);
            int e = Mathf.Max(_startIdx, _endIdx);

            m_Value = Mathf.Abs(_endIdx - _startIdx);

            if (m_Value == 10) m_IsFull = true;
            else m_IsFull = false;

            for (int i = st; i < e; ++i)
            {
                m_LSLot[i] = true;
                m_LGOSlot[i].SetActive(true);
            }
        }

        public void ClearSlot()
        {
            m_Value = 0;
            for (int i = 0; i < m_LSLot.Count; ++i)
            {
                m_LSLot[i] = false;
                m_LGOSlot[i].SetActive(false);
            }
        }

        /// <summary>
        /// The index wraps modulo 10. For example, 13 returns slot 3.
        /// </summary>
        public GameObject GetSlot(int _idx)
        {
            return m_LGOSlot[_idx % 10];
        }

        #endregion

        #region Door

        /// <summary>
        /// Only the x scale changes, clamped to 0.._size.x. The anchor is then recomputed so
        /// anything it positions follows the new width.
        /// </summary>
        private void ScaleDoor_LL(GameObject _door, float _scl, RendererAnchor _RA, Vector2 _size)
        {
            Vector3 scl = _door.transform.localScale;
            scl.x = Mathf.Clamp(_scl, 0f, _size.x);
            _door.transform.localScale = scl;
            _RA.Compute();
        }
        /// <summary>
        /// _scl is a fraction of the door width. For example, 0.5 with a width of 2 gives an x
        /// scale of 1, which is the in-between state.
        /// </summary>
        public void ScaleDoor(float _scl)
        {
            float scl = m_DoorSize.x * Mathf.Clamp(_scl, 0f, 1f);
            ScaleDoor_LL(m_Door, scl, m_RADoor, m_DoorSize);
            SetLDoorState(scl, ref m_DoorState, m_Reper, m_DoorSize);
        }


        /// <summary>
        /// Open means zero width, and the state is updated in the same way as in ScaleDoor.
        /// </summary>
        public virtual void OpenDoor()
        {
            ScaleDoor_LL(m_Door, 0, m_RADoor, m_DoorSize);
            SetLDoorState(0, ref m_DoorState, m_Reper, m_DoorSize);
        }

        /// <summary>
        /// Closed means the full m_DoorSize.x width, which makes SetLDoorState report state 2 and
        /// show the reper.
        /// </summary>
        public virtual void CloseDoor()
        {
            ScaleDoor_LL(m_Door, m_DoorSize.x, m_RADoor, m_DoorSize);
            SetLDoorState(m_DoorSize.x, ref m_DoorState, m_Reper, m_DoorSize);
        }

        #endregion

        #region Reper

        public void ShowReper(bool _b)
        {
            m_Reper.gameObject.SetActive(_b);
        }

        #endregion

        /// <summary>
        /// Classifies the scale against the door width. With a width of 2: a scale of 0 or below is
        /// open (0), 2 or above is closed (2), and 1.3 is in between (1). The reper object is
        /// active only in the closed state.
        /// </summary>
        protected void SetLDoorState(float _scl, ref int _state, GameObject _rep, Vector2 _size)
        {
            if (_scl <= 0)
                _state = 0;
            else if (_scl >= _size.x)
                _state = 2;
            else
                _state = 1;

            if (_state == 2)
            {
                _rep.SetActive(true);
            }
            else
            {
                _rep.SetActive(false);
            }
        }

        public bool IsClosed()
        {
            return m_DoorState == 2;
        }

        /// <summary>
        /// Selects slots by their filled flags, not by whether they are active. Slots switched on
        /// only by BoxDbl's side methods therefore do not appear here.
        /// </summary>
        public List<GameObject> GetFilledSpot()
        {
            List<GameObject> l_FilledSpot = new List<GameObject>();
            for (int i = 0; i < m_LSLot.Count; ++i)
                if (m_LSLot[i]) l_FilledSpot.Add(m_LGOSlot[i]);
            return l_FilledSpot;
        }
    }

    /// <summary>
    /// A box whose slots are read as two columns by index parity, using side 0 (even indices) and
    /// side 1 (odd indices). Its methods change only whether slots are active, not m_Value or the
    /// filled flags.
    /// </summary>
    public class BoxDbl : Box
    {
        [SerializeField] private GameObject m_RootBT;
        [SerializeField] private BT_DblBox m_BTLeft;
        [SerializeField] private BT_DblBox m_BTRight;

        public GameObject RootBT
        {
            get
            {
                return m_RootBT;
            }
        }

        public BT_DblBox BTLeft
        {
            get
            {
                return m_BTLeft;
            }
        }

        public BT_DblBox BTRight
        {
            get
            {
                return m_BTRight;
            }
        }

        public void ToggleBoxLeft()
        {
            if (!IsVisibleBox_LL(0))
                ShowBoxLeft();
            else HideBoxLeft();
        }

        public void ToggleBoxRight()
        {
            if (!IsVisibleBox_LL(1))
                ShowBoxRight();
            else HideBoxRight();
        }

        public void ShowBoxLeft()
        {
            ShowBoxLeft_LL(true);
        }

        public void HideBoxLeft()
        {
            ShowBoxLeft_LL(false);
        }

        public void ShowBoxLeft_LL(bool _visible)
        {
            ShowBox_LL(_visible, 0);
        }

        public void ShowBoxRight()
        {
            ShowBoxRigh_LL(true);
        }

        public void HideBoxRight()
        {
            ShowBoxRigh_LL(false);
        }

        public void ShowBoxRigh_LL(bool _visible)
        {
            ShowBox_LL(_visible, 1);
        }

        /// <summary>
        /// Toggles the slots that GetBoxIdx lists for the current m_Value on one side.
        /// </summary>
        public void ShowBox_LL(bool _visible, int _side)
        {
            List<int> l_Idx = GetBoxIdx(_side);

            for (int i = 0; i < l_Idx.Count; ++i)
                GetSlot(l_Idx[i]).SetActive(_visible);
        }

        /// <summary>
        /// Hides all five slots of the side, then shows its first _value slots. Values above 5 show
        /// all five, and m_Value is left unchanged.
        /// </summary>
        public void ForceBoxSideValue(int _side, int _value)
        {
            List<int> l_Idx = GetBoxIdx(_side, false);

            for (int i = 0; i < l_Idx.Count; ++i)
                GetSlot(l_Idx[i]).SetActive(false);

            for (int i = 0; i < _value && i < l_Idx.Count; ++i)
                GetSlot(l_Idx[i]).SetActive(true);
        }

        /// <summary>
        /// True when every slot counted for this side by m_Value is active. When m_Value is 0 the
        /// list is empty and the result is true, so ToggleBoxLeft/Right then calls Hide, which does
        /// nothing.
        /// </summary>
        public bool IsVisibleBox_LL(int _side)
        {
            bool visible = true;
            List<int> l_Idx = GetBoxIdx(_side);
            for (int i = 0; i < l_Idx.Count; ++i)
            {
                if (!GetSlot(l_Idx[i]).activeSelf)
                {
                    visible = false;
                    break;
                }
            }
            return visible;
        }

        /// <summary>
        /// Counts the active slots among all five of the side, whatever m_Value is.
        /// </summary>
        public int GetBoxSideDisplayValue(int _side)
        {
            int val = 0;
            List<int> l_Idx = GetBoxIdx(_side, false);
            for (int i = 0; i < l_Idx.Count; ++i)
            {
                if (GetSlot(l_Idx[i]).activeSelf)
                    val++;
            }
            return val;
        }

        /// <summary>
        /// Returns a new, unparented object placed at the side's first slot, holding copies of that
        /// side's slots at the same world positions; the caller owns it. When the side has no slots
        /// for m_Value, the object is left empty at the world origin.
        /// </summary>
        public GameObject CloneBoxSide(int _side)
        {
            GameObject clone = new GameObject();
            List<int> l_Idx = GetBoxIdx(_side);
            if (l_Idx.Count > 0)
            {
                clone.transform.position = GetSlot(l_Idx[0]).transform.position;
                for (int i = 0; i < l_Idx.Count; ++i)
                {
                    GameObject cSpot = Instantiate(GetSlot(l_Idx[i]));
                    cSpot.transform.SetParent(clone.transform);
                    cSpot.transform.localPosition = clone.transform.InverseTransformPoint(GetSlot(l_Idx[i]).transform.position);
                }
            }
            return clone;
        }

        /// <summary>
        /// Splits m_Value, or ten when _onlyVisible is false, between the sides, with side 0 taking
        /// the odd extra slot. For example, a value of 7 gives n = 4 and half = 3, so side 0 gets
        /// 0, 2, 4, 6 and side 1 gets 1, 3, 5. A value of 10 gives five slots per side.
        /// </summary>
        public List<int> GetBoxIdx(int _side, bool _onlyVisible = true)
        {
            List<int> lIdx = new List<int>();
            int val = m_Value;
            if (!_onlyVisible)
            {
                val = 10;
            }
            int n = Mathf.CeilToInt(val / 2f);
            int half = Mathf.FloorToInt(val / 2f);
            if (val % 2 != 0 && _side == 0)
            {
                half = n;
            }

            for (int i = 0; i < half; ++i)
            {
                int idx = (i % n) * 2 + _side;
                lIdx.Add(idx);
            }
            return lIdx;
        }
    }

}
