/*
 * Builds and annotates a bar model from a list of ValuableBase blocks. CreateModel must run first:
 * it stores the blocks, groups them into a dictionary of columns (or of lines when m_IsVertical is
 * false) through ModelUtils, and keeps the key order in m_LKeys. Every other method reads those
 * two fields, treating the first key as the first bar and the second key as the second bar. Sign
 * placement instantiates plus and minus prefabs under m_Root through the injected Zenject
 * instantiator. The equation methods turn the two bars into text of the form "a + b - c = ?", and
 * ToggleEquationVisiblity animates a TextMesh handed in through EquationTextAdded with DOTween.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Scripts;
using System;
using DG.Tweening;
using Zenject;
using System.Linq;

namespace TalreLin.School.Core.Tools.Model
{
    public class ModelBase : MonoBehaviour
    {
        /// <summary>
        /// Zenject instantiator used for every sign prefab, so injections on the prefabs are
        /// resolved when they are created.
        /// </summary>
        [Inject]
        protected IInstantiator instantiator;
		/// <summary>
		/// Read by CreateModel to choose between ModelUtils.ComputeDCol and
		/// ModelUtils.ComputeDLines for grouping the blocks.
		/// </summary>
		public bool m_IsVertical=true;
		/// <summary>
		/// When true, AddPlus and AddMoins give each sign a second copy on the XRay layer.
		/// </summary>
		public bool m_XRaySign=true;
        [SerializeField]
        protected GameObject m_PlusPrefab;
        [SerializeField]
        protected GameObject m_MoinsPrefab;

        [SerializeField]
        protected GameObject m_Root;

        [SerializeField]
        protected BoxCollider m_BxCol;

        /// <summary>
        /// Blocks from the last CreateModel call; IsPresent and LVbl read it.
        /// </summary>
        protected List<ValuableBase> m_LVbl = new List<ValuableBase>();

        /// <summary>
        /// Receives each plus sign created by ComputeSigns_LL; CreateModel empties it along with
        /// m_Root's children.
        /// </summary>
        protected List<GameObject> m_LSign = new List<GameObject>();

        public Dictionary<int, List<ValuableBase>> DCol
        {
            get { return m_DCol; }
        }
        /// <summary>
        /// Maps each key in m_LKeys to the blocks of one column or line, and is replaced on every
        /// CreateModel call.
        /// </summary>
        protected Dictionary<int, List<ValuableBase>> m_DCol = new Dictionary<int, List<ValuableBase>>() ;

        public List<int> LKeys {
            get { return m_LKeys ; }
        }
        /// <summary>
        /// Key order from ModelUtils.GetLColIdx. Throughout the class, index 0 is read as the first
        /// bar and index 1 as the second.
        /// </summary>
        protected List<int> m_LKeys = new List<int>() ;

        public List<ValuableBase> LVbl
        {
            get { return m_LVbl; }
        }
        public bool IsPresent(ValuableBase _vlb)
        {
            return m_LVbl.Contains(_vlb);
        }


        /// <summary>
        /// Walks each column in key order and places a plus at every block that is followed by
        /// another block in the same column. The pair is skipped when either block is an
        /// IModelBlock flagged IsX, so a column of 3, 4, X gets a single plus at the 3. Afterwards
        /// a minus is added when the second column holds more than one block.
        /// </summary>
        protected virtual void ComputeSigns_LL(List<ValuableBase> _lVlb)
        {

            for (int i=0; i<m_LKeys.Count;i++)
                {
                for (int j = 0; j < m_DCol[m_LKeys[i]].Count - 1; j++)
                {
                    ValuableBase _vlb = m_DCol[m_LKeys[i]][j];
                    ValuableBase _vlb2 = m_DCol[m_LKeys[i]][j + 1];
                    IModelBlock _mdl1 = _vlb as IModelBlock;
                    IModelBlock _mdl2 = _vlb2 as IModelBlock;
                    if (_mdl1 != null)
                    {
                        if (_mdl1.IsX)
                        {
                            continue;
                        }
                    }
                    if (_mdl2 != null)
                    {
                        if (_mdl2.IsX)
                        {
                            continue;
                        }
                    }

                    m_LSign.Add(AddPlus(m_DCol[m_LKeys[i]][j]));
                }
                }
            // Requires m_LKeys to hold at least two keys.
            if (m_DCol[m_LKeys[1]].Count > 1)
            {
                AddMoins();
            }

        }

        /// <summary>
        /// Assigned only through EquationTextAdded; ToggleEquationVisiblity needs it set first.
        /// </summary>
        private UnityEngine.TextMesh m_EquationText;

        public void EquationTextAdded(TextMesh textMesh)
        {
            m_EquationText = textMesh;
        }

        public void ToggleEquationVisiblity(bool isVisible, bool animate)
        {

            // Stops any running scale tween so a show and a hide started close together do not
            // fight; this also drops a pending hide's deactivation callback.
            m_EquationText.transform.DOKill();
            if (animate)
            {
                if (isVisible)
                {
                    // Activated before the scale-up so the tween is visible from its first frame.
                    m_EquationText.gameObject.SetActive(true);
                    m_EquationText.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack);
                    
                }
                else
                {
                    // Deactivation waits for the 0.35 s shrink to finish, unless a later DOKill
                    // cancels it.
                    m_EquationText.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack).OnComplete(() => { m_EquationText.gameObject.SetActive(false); });
                   
                }
            }
            else
            {
                // Without animation only the active state changes; the scale stays wherever the
                // last tween left it.
                m_EquationText.gameObject.SetActive(isVisible);
            }

        }




        /// <summary>
        /// Places the plus at the block's position raised by its Value along y and moved 1 unit
        /// toward negative z. For example, a block at (0, 3, 0) with Value 4 gives a plus at (0, 7,
        /// -1).
        /// </summary>
        protected virtual GameObject AddPlus(ValuableBase _vlb)
        {

            GameObject _plus = instantiator.InstantiatePrefab(m_PlusPrefab);
            _plus.transform.parent = m_Root.transform;
            Vector3 _pos = _vlb.transform.position;
            _pos.y += _vlb.Value;
            _pos.z += -1f;
            _plus.transform.position = _pos;

            if (m_XRaySign)
            {
                // The copy sits 2 units further along negative z in local space, on the XRay layer
                // and tagged DoNotBounds.
                GameObject _1x = instantiator.InstantiatePrefab(m_PlusPrefab);
                _1x.transform.parent = _plus.transform;
                _1x.transform.localPosition = new Vector3(0, 0, -2);
                _1x.layer = LayerMask.NameToLayer("XRay");
                _1x.tag = "DoNotBounds";
            }


            return _plus;
        }



        /// <summary>
        /// Places the minus halfway in x between the first blocks of the first two columns. Its y
        /// depends on the last block of the second column. If that block is an X block, y is the
        /// first column's first block y plus half of (SumLVlb of the second column minus that
        /// block's Value). Otherwise y is measured down from that block's top end by half of
        /// (SumLVlb minus the first block's Value). Example: last block at y 4 with Value 5, first
        /// block Value 4 and SumLVlb 9 give 9 - (9 - 4) * 0.5 = 6.5.
        /// </summary>
        protected virtual GameObject AddMoins()
        {
            GameObject _moins = instantiator.InstantiatePrefab(m_MoinsPrefab);
            _moins.transform.parent = m_Root.transform;

            ValuableBase _vlbU = m_DCol[m_LKeys[1]][m_DCol[m_LKeys[1]].Count - 1];
            ValuableBase _vlbD = m_DCol[m_LKeys[1]][0];
            Vector3 _posRef = _vlbU.transform.position + new Vector3(0,_vlbU.Value, 0);

            List<ValuableBase> _lU = m_DCol[m_LKeys[0]];
            List<ValuableBase> _lD = m_DCol[m_LKeys[1]];
            Vector3 _pos = _lU[0].transform.position;
            // y and z start from the first column's first block; only x is averaged.
            _pos.x = (_lU[0].transform.position.x + _lD[0].transform.position.x) * 0.5f;

            IModelBlock _mdl1 = _vlbU as IModelBlock;
            if (_mdl1 != null && _mdl1.IsX)
            {
                _pos.y += (ModelUtils.SumLVlb(_lD)-_vlbU.Value) * 0.5f;
            }
            else
            {
                _pos.y = _posRef.y - (ModelUtils.SumLVlb(_lD)-_vlbD.Value) * 0.5f;
            }

            _pos.z += -1f;
            _moins.transform.position = _pos;

            if (m_XRaySign)
            {
                GameObject _1x = instantiator.InstantiatePrefab(m_MoinsPrefab);
                _1x.transform.parent = _moins.transform;
                _1x.transform.localPosition = new Vector3(0, 0, -2);
                _1x.layer = LayerMask.NameToLayer("XRay");
                _1x.tag = "DoNotBounds";
            }

            return _moins;
        }



        /// <summary>
        /// Must run before any method that reads m_DCol or m_LKeys. Old blocks, root children and
        /// signs are cleared first, so a second call fully replaces the model.
        /// </summary>
        public void CreateModel(List<ValuableBase> _lVlb)
        {
            m_LVbl.Clear();
            m_Root.ClearAllChild();
            m_LSign.Clear();

            m_LVbl.AddRange(_lVlb);

            if (m_IsVertical)
            {
                m_DCol = ModelUtils.ComputeDCol(m_LVbl);
            }
            else
            {
                m_DCol = ModelUtils.ComputeDLines(m_LVbl);
            }

            
            m_LKeys =ModelUtils.GetLColIdx(m_DCol);

        }


        /// <summary>
        /// Clamps each argument to 0 or 1, which picks the first or last column and then the first
        /// or last block in it.
        /// </summary>
        ValuableBase GetCorner(int _x,int _y)
        {

            int _x0 = Mathf.Clamp(_x, 0, 1) * (m_LKeys.Count - 1);
            int _y0 = Mathf.Clamp(_y, 0, 1) * (m_DCol[m_LKeys[_x0]].Count - 1);

            return m_DCol[_x0][_y0];
        }

        /// <summary>
        /// Returns the IntValue of each non-X block in the column at position _col of m_LKeys, in
        /// stored order. An out-of-range _col gives an empty list. The method filters a copy, so
        /// m_DCol is not changed.
        /// </summary>
        public List<int> GetLVal_LL(int _col)
        {

            List<int> _lV = new List<int>();

            if (_col >= 0 && _col < m_LKeys.Count)
            {

                List<ValuableBase> _lVlb = new List<ValuableBase>();
                _lVlb.AddRange(m_DCol[m_LKeys[_col]]);
                _lVlb.RemoveAll(_c =>
                {
                    IModelBlock _mndBlc = _c as IModelBlock;
                    if (_mndBlc != null)
                    {
                        return _mndBlc.IsX;
                    }
                    return false;
                });

                for (int i = 0; i < _lVlb.Count; i++)
                {
                    _lV.Add((int)_lVlb[i].IntValue);
                }
            }
            return _lV;
        }

        /// <summary>
        /// Concatenates GetLVal_LL over all columns in key order, so X blocks are left out.
        /// </summary>
        public List<int> GetLVal()
        {

            List<int> _lV = new List<int>();

            for (int i = 0; i < m_LKeys.Count; i++)
            {
                _lV.AddRange(GetLVal_LL(i));

            }

            return _lV;

        }


        /// <summary>
        /// Builds the equation twice, once with the plus terms in stored order and once reversed.
        /// With _distinc, the duplicate is dropped when reversing changes nothing, as with a single
        /// plus term. With _displayX false, each "?" becomes _x's IntValue, so "9 - 4 = ?" turns
        /// into "9 - 4 = 5" when _x holds 5.
        /// </summary>
        public List<string> ComputeLSzEqt(ValuableBase _x, bool _displayX = true, bool _distinc = true)
        {

            List<string> _ret = new List<string>();

            _ret.Add(ComputeSzEqt(_x, true));
            _ret.Add(ComputeSzEqt(_x, false));

            if (_distinc)
            {
                _ret = _ret.Distinct<string>().ToList();
            }
            if (!_displayX)
            {
                for (int i = 0; i < _ret.Count; i++)
                {
                    _ret[i] = _ret[i].Replace("?", _x.IntValue.ToString());
                }
            }

            return _ret;
        }


        /// <summary>
        /// Removes _x by reference from the first two columns. The column with the larger SumLVlb
        /// becomes the plus side and the other the minus side; on a tie the second column is the
        /// plus side. For a first column of 3, 4 and a second column holding only _x, the result is
        /// "3 + 4 = ?", or "4 + 3 = ?" when reversed. Only the plus terms are reversed.
        /// </summary>
        public string ComputeSzEqt(ValuableBase _x, bool _reverse)
        {
            string Eqt = "";

            List<ValuableBase> _lVlbU = new List<ValuableBase>();
            _lVlbU.AddRange(m_DCol[m_LKeys[0]]);

            List<ValuableBase> _lVlbD = new List<ValuableBase>();
            if (m_LKeys.Count > 1)
            {
                _lVlbD.AddRange(m_DCol[m_LKeys[1]]);
            }
            _lVlbU.RemoveAll(c => { return c == _x; });
            _lVlbD.RemoveAll(c => { return c == _x; });


            int _szU = ModelUtils.SumLVlb(_lVlbU);
            int _szD = ModelUtils.SumLVlb(_lVlbD);
            List<ValuableBase> _lPlus = new List<ValuableBase>();
            List<ValuableBase> _lMoins = new List<ValuableBase>();
            if (_szU > _szD)
            {
                _lPlus = _lVlbU;
                _lMoins = _lVlbD;
            }
            else
            {
                _lMoins = _lVlbU;
                _lPlus = _lVlbD;
            }

            if (_reverse)
            {
                _lPlus = _lPlus.Reverse<ValuableBase>().ToList();
            }
            // Plus


            for (int i = 0; i < _lPlus.Count; i++)
            {
                Eqt += _lPlus[i].IntValue.ToString();

                if (i < _lPlus.Count - 1)
                {

                    Eqt += " + ";
                }
            }

            // Each minus term gets its own leading " - ", so two terms read "9 - 4 - 2".
            for (int i = 0; i < _lMoins.Count; i++)
            {
                Eqt += " - ";
                Eqt += _lMoins[i].IntValue.ToString();
            }


            Eqt += " = ?";

            return Eqt;
        }




        /// <summary>
        /// Same layout as ComputeSzEqt without reversal, except that every IsX block is dropped
        /// instead of one given block.
        /// </summary>
        public override string ToString()
        {

            string _ret = "";

            List<ValuableBase> _lUp = new List<ValuableBase>();
            _lUp.AddRange(m_DCol[m_LKeys[0]]);

            List<ValuableBase> _lDw = new List<ValuableBase>();


            if (m_LKeys.Count > 1)
            {
                _lDw.AddRange(m_DCol[m_LKeys[1]]);
            }
            _lUp.RemoveAll(_c =>
            {
                IModelBlock _mndBlc = _c as IModelBlock;
                return _mndBlc != null ? _mndBlc.IsX : false;
            });
            _lDw.RemoveAll(_c =>
            {
                IModelBlock _mndBlc = _c as IModelBlock;
                return _mndBlc != null ? _mndBlc.IsX : false;
            });



            int _szU = ModelUtils.SumLVlb(_lUp);
            int _szD = ModelUtils.SumLVlb(_lDw);

            List<ValuableBase> _lPlus = new List<ValuableBase>();
            List<ValuableBase> _lMoins = new List<ValuableBase>();

            if (_szU > _szD)
            {
                _lPlus = _lUp;
                _lMoins = _lDw;
            }
            else
            {
                _lMoins = _lUp;
                _lPlus = _lDw;
            }
            // Plus


            for (int i = 0; i < _lPlus.Count; i++)
            {
                _ret += _lPlus[i].IntValue.ToString();

                if (i < _lPlus.Count - 1)
                {

                    _ret += " + ";
                }
            }

            for (int i = 0; i < _lMoins.Count; i++)
            {
                _ret += " - ";
                _ret += _lMoins[i].IntValue.ToString();
            }


            _ret += " = ?";

            return _ret;
        }



        /// <summary>
        /// Largest SumLVlb among all columns; 0 when the fields are null or there are no keys.
        /// </summary>
        public float Size()
        {
            float _ret = 0;

            if (m_DCol != null && m_LKeys != null)
            {
                for (int i = 0; i < m_LKeys.Count; i++)
                {

                    _ret = Mathf.Max(_ret, ModelUtils.SumLVlb(m_DCol[m_LKeys[i]]));

                }
            }

            return _ret;

        }
        /// <summary>
        /// Lowest x and lowest y over all block positions, taken separately, so they may come from
        /// different blocks. z stays 0, and with no blocks both x and y remain float.MaxValue.
        /// </summary>
        public Vector3 GetMdlPos()
        {
            Vector3 _ret = Vector3.zero;
            _ret.x = float.MaxValue;
            _ret.y = float.MaxValue;
            for (int i = 0; i < m_LKeys.Count; i++)
            {

                List<ValuableBase> _lVb = m_DCol[m_LKeys[i]];
                for (int j = 0; j < _lVb.Count; j++)
                {

                    _ret.x = Mathf.Min(_ret.x, _lVb[j].transform.position.x);
                    _ret.y = Mathf.Min(_ret.y, _lVb[j].transform.position.y);

                }

            }

            return _ret;
        }

        public bool m_IsLocked = false;

        /// <summary>
        /// Does nothing when no collider is assigned.
        /// </summary>
        public void ComputeBoxCol()
        {

            if (m_BxCol != null)
            {
                BoxColliderExtension.FitWithRenderer(m_BxCol, 1f, null);
            }

        }


        public NumsSpot m_NSpot;
    }

}
