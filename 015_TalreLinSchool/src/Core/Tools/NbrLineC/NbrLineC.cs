/*
 * Draws a vertical number line with one horizontal line for each integer from 0 to m_NumberMax,
 * stacks dropped blocks on it and moves a head marker to their total. Start builds the lines, the
 * collider and the body through Compute, then subscribes Stash to the spot's m_OnCompute. Stash
 * parents a new block at the current top and adds its value. Dragging a block off calls RemoveVlb,
 * which restacks the rest and subtracts its value. ComputeGraduation hides every label it does not
 * keep, so RefreshGrad must run after it to show the head's label again.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.NbrLineC
{
    public class NbrLineC : MonoBehaviour, TalreLin.School.Core.Valuables.Scripts.IValuable, IUnitable, ITaggeable
    {
        [Inject]
        IInstantiator instantiator;

        [SerializeField]
        private RendererAnchor m_Socle;
        [SerializeField]
        private GameObject m_Root;

        [SerializeField]
        private Color m_StartColor = Color.black;
        [SerializeField]
        private Color m_EndColor = Color.black;
        [SerializeField]
        private float m_Width = 0.1f;
        [SerializeField]
        private Color m_TxtColor = Color.black;

        [SerializeField]
        private ActionMgr m_ActMgr = new ActionMgr();
        [SerializeField]
        private NbrLineCLine m_LinePrefab;
        private List<NbrLineCLine> lineList = new List<NbrLineCLine>();

        [SerializeField]
        private ValuableSpot m_VlbSpt;
        // Store the Vlbs
        private List<ValuableBase> m_LVlb = new List<ValuableBase>();

        [SerializeField]
        private List<int> m_ForceGrad = new List<int>();

        private int m_NumberMax = 100;

        [SerializeField]
        private BoxCollider m_BxCol;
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

        protected int decimalPrecision;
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

        float m_CurrentValue = 0;

        // Use this for initialization
        void Start()
        {
            m_ActMgr.Start();
            Compute();
            m_VlbSpt.m_OnCompute += Stash;
            RefreshGrad();
        }


        #region PUBLIC_FONCTION

        void Stash(ValuableBase _vlb)
        {
            // A block that is already stacked is ignored, so a repeated m_OnCompute for the same
            // block adds nothing.
            if (!m_LVlb.Contains(_vlb))
            {
                m_LVlb.Add(_vlb);
                // The new block sits at the current total, which is the top of the stack: with
                // blocks 3 and 5 in place it goes to y 8.
                Vector3 pos = new Vector3(0, m_CurrentValue);
                _vlb.transform.parent = transform;
                _vlb.transform.localPosition = pos;
                // Registering RemoveVlb here means dragging the block away undoes this stash.
                _vlb.gameObject.GetComponentRecu<Touchable>().AddDragged<ValuableBase>(RemoveVlb);

                // SetValue relabels and moves the head; RefreshGrad then shows the head label
                // again after ComputeGraduation has hidden it.
                SetValue(m_CurrentValue + _vlb.IntValue);
                RefreshGrad();
            }
        }

        void RemoveVlb(ValuableBase _vlb)
        {
            if (m_LVlb.Contains(_vlb))
            {
                m_LVlb.Remove(_vlb);
                // The remaining blocks close the gap: ComputeLVlbPos restacks them from 0, and
                // ComputeGraduation moves the labels to their new tops.
                ComputeLVlbPos();
                ComputeGraduation();
                _vlb.gameObject.GetComponentRecu<Touchable>().RmDragged<ValuableBase>(RemoveVlb);
                // The total drops by the removed block's rounded value, which matches what Stash
                // added.
                m_CurrentValue -= _vlb.IntValue;
                _vlb.transform.parent = null;
                SetHead(IntValue);
            }
            RefreshGrad();
        }

        #region PRIVATE_FUNCTION

        /// <summary>
        /// Places each block at the sum of the blocks below it, so blocks 3, 5 and 2 sit at y 0, 3
        /// and 8. The list goes through ListExtension.Clean first.
        /// </summary>
        void ComputeLVlbPos()
        {
            ListExtension.Clean<ValuableBase>(m_LVlb);

            int countVlb = 0;
            for (int i = 0; i < m_LVlb.Count; i++)
            {
                Vector3 pos = new Vector3(0, countVlb, 0);
                m_LVlb[i].transform.localPosition = pos;
                countVlb += m_LVlb[i].IntValue;
            }

        }

        /// <summary>
        /// Sizes the collider to cover the whole line: it is nbr units tall with its centre at nbr
        /// / 2, so with m_NumberMax 100 it spans y 0 to 101. Dividing by the x scale keeps the
        /// width at 3 once scaled.
        /// </summary>
        void ComputeCol()
        {
            int nbr = CountNbr();
            m_BxCol.size = new Vector3(3 / transform.localScale.x, nbr, 2);
            m_BxCol.center = new Vector3(0, nbr * 0.5f, 0);
        }

        /// <summary>
        /// Rebuilds the layout for the current m_NumberMax. Lines are created or destroyed first
        /// because the graduation step indexes lineList.
        /// </summary>
        public void Compute()
        {
            int nbr = CountNbr();
            Compute_LL(nbr);
            ComputeCol();
            ComputeBody();
            ComputeGraduation();
            m_Socle.Compute();
        }

        /// <summary>
        /// The body runs from local y 0 to nbr, and these points are converted to world points
        /// before they go to m_LineBody.
        /// </summary>
        void ComputeBody()
        {
            int nbr = CountNbr();
            Vector3 p1 = transform.TransformPoint(new Vector3(0, 0, 0));
            Vector3 p2 = transform.TransformPoint(new Vector3(0, nbr, 0));

            m_LineBody.SetPosition(0, p1);
            m_LineBody.SetPosition(1, p2);
        }

        #region LOWLEVEL

        /// <summary>
        /// Grows or shrinks lineList to _Value lines: with 101 wanted and 96 present, 5 are added;
        /// with 90 wanted, 11 are removed.
        /// </summary>
        void Compute_LL(int _Value)
        {

            int dif = _Value - lineList.Count;
            if (dif > 0)
            {
                AddLines(dif);
            }
            else if (dif < 0)
            {
                Remove(-dif);
            }
        }

        /// <summary>
        /// Sets every line at a local y equal to its index, so one unit is one value, and labels
        /// the line with that index.
        /// </summary>
        void ComputeLinesPor()
        {
            for (int i = 0; i < lineList.Count; i++)
            {
                Color sc = m_StartColor;
                Color ec = m_EndColor;


                // Every fifth line, starting at 0, is drawn more opaque to mark steps of five.
                if (i % 5 == 0)
                {
                    sc.a = 0.25f;
                    ec.a = 0.75f;
                }
                else
                {
                    sc.a = 0.0f;
                    ec.a = 0.3f;
                }

                NbrLineCLine line = lineList[i];
                Vector3 start = new Vector3(-0.75f, 0, 0);
                Vector3 end = new Vector3(2.5f, 0, 0);

                line.SetPositions(new Vector3[] { start, end });
                line.SetColors(ec, sc);

                line.SetValue(i);
                // Label size follows the camera zoom but never drops below 0.1: an orthographic
                // size of 30 gives 0.3, and one of 5 gives 0.1.
                float camSize = (Camera.main.orthographicSize / 10f);

                line.SetTextSize(0.1f * Mathf.Max(camSize, 1));


                line.transform.localPosition = new Vector3(0, i);
            }
        }

        /// <summary>
        /// New lines become children of m_Root. The whole list is laid out again afterwards,
        /// because ComputeLinesPor sets the position, colours and label of every line.
        /// </summary>
        void AddLines(int _nbr)
        {
            for (int i = 0; i < _nbr; i++)
            {
                NbrLineCLine line = instantiator.InstantiatePrefabForComponent<NbrLineCLine>(m_LinePrefab);
                line.SetColors(m_StartColor, m_EndColor);
                line.SetWidth(m_Width, m_Width);
                line.transform.parent = m_Root.transform;

                line.SetTextColor(m_TxtColor);

                lineList.Add(line);
            }
            ComputeLinesPor();
        }

        /// <summary>
        /// Destroys lines from the top down, so the indices of the remaining lines still match
        /// their values, and then refreshes the head label.
        /// </summary>
        void Remove(int _nbr)
        {
            for (int i = 0; i < _nbr; i++)
            {
                int itm = lineList.Count - 1;
                Destroy(lineList[itm].gameObject);
                lineList.RemoveAt(itm);
            }
            RefreshGrad();
        }


        #endregion

        /// <summary>
        /// Only stores the maximum; the number of lines changes at the next Compute or Refresh.
        /// </summary>
        public void SetNumberMax(int _N)
        {
            m_NumberMax = _N;
        }

        /// <summary>
        /// One more than the maximum, because 0 also gets a line.
        /// </summary>
        int CountNbr()
        {
            return m_NumberMax + 1;
        }
        #endregion
        #endregion // PUBLIC FUNCTION


        #region YYES

        /// <summary>
        /// Keeps the labels on forced graduations and on each block top and hides all others, the
        /// head's label included. With blocks 3 and 5, values 3 and 8 plus every m_ForceGrad entry
        /// stay labelled. Values past the last line get null from Grad_LL and keep nothing.
        /// </summary>
        void ComputeGraduation()
        {

            List<NbrLineCLine> LLines = new List<NbrLineCLine>();

            for (int i = 0; i < m_ForceGrad.Count; i++)
            {
                LLines.Add(Grad_LL(m_ForceGrad[i]));
            }

            int countV = 0;
            for (int i = 0; i < m_LVlb.Count; i++)
            {
                LLines.Add(Grad_LL(m_LVlb[i].IntValue + countV));
                countV += m_LVlb[i].IntValue;
            }

            for (int i = 0; i < lineList.Count; i++)
            {
                NbrLineCLine line = lineList[i];

                if (!LLines.Contains(line))
                {
                    line.ShowText(false);
                }
            }
        }

        /// <summary>
        /// Moves the highlighted label to the line at the rounded current value and shifts its text
        /// to x -2.5. No line is highlighted while the value is 0 or not below the line count.
        /// </summary>
        public void RefreshGrad()
        {
            NbrLineCLine line = null;
            if (m_CurrentValue > 0 && m_CurrentValue < lineList.Count)
            {
                line = lineList[IntValue];
            }

            if (lastHeightLine != line && lastHeightLine != null)
            {
                // A forced graduation or a block top keeps its label when the head leaves it.
                if (!m_ForceGrad.Contains(lastHeightLine.Value) && !IsBlockTop(lastHeightLine.Value))
                {
                    lastHeightLine.ShowText(false);
                }
                lastHeightLine.ResetTextPos();
            }
            lastHeightLine = line;

            if (lastHeightLine != null)
            {
                lastHeightLine.SetTextLocalXPos(-2.5f);
                lastHeightLine.ShowText(true);
            }
        }

        /// <summary>
        /// True when _value equals a running sum of block values: blocks 3 and 5 give tops 3 and 8.
        /// </summary>
        private bool IsBlockTop(int _value)
        {
            int countV = 0;
            for (int i = 0; i < m_LVlb.Count; i++)
            {
                countV += m_LVlb[i].IntValue;
                if (countV == _value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Shows and sets the label of the line for _value. It returns null when _value has no
        /// line.
        /// </summary>
        NbrLineCLine Grad_LL(int _value)
        {
            if (_value >= lineList.Count)
                return null;
            NbrLineCLine line = lineList[_value];
            line.ShowText(true);
            line.SetValue(_value);
            return (line);
        }

        /// <summary>
        /// Rebuilds from the block list: first the layout, then m_CurrentValue as the sum of the
        /// blocks' rounded values, then the head label and the head position.
        /// </summary>
        public void Refresh()
        {
            ListExtension.Clean<ValuableBase>(m_LVlb);
            Compute();
            m_CurrentValue = ComputeCurrentValue();
            RefreshGrad();
            SetHead(IntValue);
        }

        #endregion

        NbrLineCLine lastHeightLine;

        // Update is called once per frame
        void Update()
        {
            m_ActMgr.Update();
        }

        int ComputeCurrentValue()
        {
            int val = 0;
            for (int i = 0; i < m_LVlb.Count; i++)
            {
                val += m_LVlb[i].IntValue;
            }
            return val;
        }

        /// <summary>
        /// Each value is one unit of local y, so the point is moved into local space and its height
        /// rounded: a local y of 7.6 gives 8.
        /// </summary>
        public int GetValueFromWorldPos(Vector3 _pos)
        {
            return Mathf.RoundToInt(transform.InverseTransformPoint(_pos).y);
        }

        #region INTERFACE_FUNCTION
        /// <summary>
        /// Sets the value as given, without clamping it to the line count and without touching the
        /// stacked blocks, then relabels and moves the head.
        /// </summary>
        public void SetValue(float _value, float _valueMax = 1000)
        {
            m_CurrentValue = _value;
            ComputeGraduation();
            SetHead(IntValue);
        }

        [SerializeField]
        private LineRenderer m_LineBody;

        [SerializeField]
        private GameObject m_Toise;

        /// <summary>
        /// Animates m_Toise to height _value at z -0.1, taking one tenth of the distance as its
        /// duration: going from 0 to 20 takes about 2. Clearing m_ActMgr first drops any head move
        /// still running, so only the latest target is followed.
        /// </summary>
        private void SetHead(int _value)
        {
            ActionSerie s = new ActionSerie();

            Vector3 p = m_Toise.transform.localPosition;
            Vector3 pt = new Vector3(0, _value, -0.1f);
            float t = Vector3.Magnitude(p - pt) * 0.1f;
            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.SineOut, p, pt, t);

            ActIntPos.m_UpdateValue += () =>
            {
                m_Toise.transform.localPosition = ActIntPos.GetValue();
            };

            s.AddAction(ActIntPos);

            m_ActMgr.Clear();
            m_ActMgr.Add(s);
        }

        public string GetUnit()
        {
            return "";
        }

        public List<string> GetLTags()
        {
            return (new List<string>());
        }

        #endregion
    }
}
