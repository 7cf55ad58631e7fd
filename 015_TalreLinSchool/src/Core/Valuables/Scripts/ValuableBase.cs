/*
 * Base component for number visuals: it holds the value, its max, the child objects built for it
 * and a set of callbacks. SetValue stores both numbers and fires the change callbacks only when
 * the value changes; subclasses override it to rebuild their children. SetEquation solves a text
 * expression and passes the result to SetValue, and Start can call SetValue with the serialized
 * value. Subclasses create prefabs and components through the injected instantiator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TALRETRA.Math.Equation;
using Zenject;

namespace TalreLin.School.Core.Valuables.Scripts
{
    /// <summary>
    /// Valuable base
    /// </summary>
    public class ValuableBase : MonoBehaviour, IValuable, IUnitable, ITaggeable
    {
        /// <summary>
        /// Filled by Zenject injection; subclasses create their objects through it instead of
        /// calling Instantiate directly.
        /// </summary>
        [Inject]
        protected IInstantiator instantiator;

        [SerializeField]
        protected float m_Value = 0;

        public float m_ValueMax;
        public bool m_ClearOnChange = true;

        public Action m_OnClicked;

        // callback with LGO onComputed
        public Action<List<GameObject>> m_OnComputedLGO;
        // callback RenderCHanged
        public Action m_OnRenderChanged;

        // callback OnValueChange
        public Action<int> m_OnValueChange;
        public Action<ValuableBase> m_OnValueChangeVlb;

        // Autocompute on Start
        public bool m_ComputeOnStart;
        
        // RefreshRnd
        public Action<ValuableBase> m_OnTransform;

        // Subbgroup
        public bool m_SubGroup;

        // Pre Pack
        public bool m_PrePack;
        
        /// <summary>
        /// Number of decimals subclasses round to; 0 means whole numbers.
        /// </summary>
        protected int decimalPrecision = 0;

        public string m_Prefab;

        public virtual int DecimalPrecision { get => decimalPrecision; set => decimalPrecision = value; }

        protected List<GameObject> m_LChild = new List<GameObject>();

        void Start()
        {
            // Passes the truncated IntValue and an int-cast max, so a serialized 3.7 computes as
            // 3.
            if (m_ComputeOnStart)
                SetValue(this.IntValue, (int)m_ValueMax);
        }

        // === List child

        public List<GameObject> LChild
        {
            get { return m_LChild; }
        }

        #region Value

        public virtual float Value
        {
            get { return m_Value; }
        }
        public virtual int IntValue
        {
            get { return (int)m_Value; }
        }

        #endregion


        /// <summary>
        /// Get the list of sub GameObject
        /// </summary>
        /// <returns></returns>
        public virtual List<GameObject> GetSubChilds()
        {
            return m_LChild;
        }

        /// <summary>
        /// Set Value Implementable
        /// </summary>
        /// <param name="_value"></param>
        public virtual void SetValue(float _value, float _valueMax = 1000)
        {
            // Exact float comparison: setting the same value again fires no callback, and
            // m_OnValueChange receives the truncated IntValue.
            bool changed = _value != m_Value;

            this.m_Value = _value;
            this.m_ValueMax = _valueMax;

            if (changed && m_OnValueChange != null)
                m_OnValueChange.Invoke(this.IntValue);

            if (changed && m_OnValueChangeVlb != null)
                m_OnValueChangeVlb.Invoke(this);
        }

        /// <summary>
        /// Set Value with Equation
        /// </summary>
        /// <param name="_eqt"></param>
        public virtual void SetEquation(string _eqt, float _valueMax = 1000)
        {
            // The expression gets '=x' appended and is solved for x, so '3+4' becomes '3+4=x'; the
            // value is set only when the solution is an MthTermeGpAdd whose first term is an
            // MthTermeNum, otherwise nothing changes.
            var equationSolver = new MthEquationSolver(MthEquation.Parse(_eqt + "=x"), "x");
            var solution = equationSolver.Solve();

            if (solution is MthTermeGpAdd)
            {
                var sum = solution as MthTermeGpAdd;

                if (sum.LTerm[0] is MthTermeNum)
                {
                    SetValue((sum.LTerm[0] as MthTermeNum).NumSignedValue, _valueMax);
                }

            }

        }

        /// <summary>
        /// Get all the renderer of the valuables
        /// </summary>
        /// <returns></returns>
        public virtual List<Renderer> GetRnd()
        {
            // One entry per child in m_LChild order; a child without a Renderer yields an entry
            // that compares equal to null.
            List<Renderer> lRnd = new List<Renderer>();

            for (int i = 0; i < m_LChild.Count; i++)
            {
                lRnd.Add(m_LChild[i].GetComponent<Renderer>());
            }

            return lRnd;
        }

        // == IUnitable
        [SerializeField]
        protected string m_UnitName = "";
        public virtual string GetUnit()
        {
            return m_UnitName;
        }

        // === ITaggeable

        public virtual List<string> GetLTags()
        {
            // The only tag is the truncated integer value, such as '12'.
            return new List<string>() { IntValue.ToString() };
        }

        #region Pack
        protected void PackAllChilds(GameObject _root)
        {
            // Every child is reparented under a new 'Root' object below _root, and m_LChild is
            // left holding just that object.
            GameObject packedRoot = new GameObject("Root");
            packedRoot.transform.SetParent(_root.transform);
            packedRoot.transform.localPosition = Vector3.zero;
            packedRoot.transform.localScale = Vector3.one;

            for (int i = 0; i < m_LChild.Count; i++)
            {
                m_LChild[i].transform.SetParent(packedRoot.transform);
            }

            m_LChild.Clear();
            m_LChild.Add(packedRoot);
        }
        #endregion


        #region DECOMPOSITION ANIMATION "FROM/TO" METHODS

        /// <summary>
        /// Does not trigger callbacks.
        /// </summary>
        /// <param name="_from"></param>
        /// <param name="_current"></param>
        public virtual void SetDecompositionAnimationValue(int _from, int _current)
        {
            // The base version ignores _from.
            SetValue(_current);
        }

        /// <summary>
        /// Split a number in the case of Nb > 5
        /// </summary>
        /// <param name="Nb1"></param>
        /// <param name="Nb2"></param>
        /// <param name="_from"></param>
        /// <param name="_current"></param>
        public virtual void ComputeDecompositionAnimationValue(ref int Nb1, ref int Nb2, int _from, int _current)
        {
            // Below six, above ten or at zero all units go in Nb1. Otherwise units come off the
            // group of five first: from 8 to 6 gives Nb1 3 and Nb2 3, and from 8 to 2 gives Nb1 0
            // and Nb2 2.
            if (_from <= 5 || _from > 10 || _current == 0)
            {
                Nb1 = _current;
                Nb2 = 0;
                return;
            }

            var restFrom = _from - 5;
            var diff = _from - _current;
            if (diff <= 5)
            {
                Nb1 = 5 - diff;
                Nb2 = restFrom;
            }
            else
            {
                Nb1 = 0;
                Nb2 = restFrom - (diff - 5);
            }
        }


        #endregion
    }


}
