/*
 * Turns an equation string into a set of positioned blocks and hands them to a ModelMgr.
 * CreateLVlb splits the left side of the text into added and subtracted terms, instantiates one
 * block per term along two bars, and adds a slot block holding the result. CreateModel picks the
 * vertical or horizontal manager, has it test the list and, on success, returns and locks that
 * manager's last model. m_InvertSubtraction, set on each CreateModel call, decides through
 * GetPositionOfNoom whether the second bar fills from its start or back from the first bar's
 * total.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using System;
using Zenject;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Core.Tools.Model
{
    public class ModelCreator : MonoBehaviour
    {
        [Inject]
        private IInstantiator instantiator;
        [SerializeField]
        private ValuableBase m_VlbPrefabV;
        [SerializeField]
        private ModelPointi m_SlotPrefabV;
        [SerializeField]
        private ValuableBase m_VlbPrefabH;
        [SerializeField]
        private ModelPointi m_SlotPrefabH;


        /// <summary>
        /// One manager per orientation; Reset resets both.
        /// </summary>
        [SerializeField]
        private ModelMgr m_MdlMgrV;

        [SerializeField]
        private ModelMgr m_MdlMgrH;

        public void Reset()
        {

            m_MdlMgrH.Reset();
            m_MdlMgrV.Reset();
        }

        /// <summary>
        /// Set on each CreateModel call and read only by GetPositionOfNoom, so a direct CreateLVlb
        /// call uses the value from the previous CreateModel.
        /// </summary>
        private bool m_InvertSubtraction = false;
        /// <summary>
        /// Returns null when the manager's TestModel_LLL rejects the blocks; on success the result
        /// is the last entry of the manager's m_LModel.
        /// </summary>
        public ModelBase CreateModel(string _eqt, bool _vertical, bool _InvertSubtraction)
        {
            m_InvertSubtraction = _InvertSubtraction;
            ModelBase _ret = null;
            List<ValuableBase> _lVlb = CreateLVlb(_eqt, _vertical);
            ModelMgr _mgr = null;
            if (_vertical)
            {
                _mgr = m_MdlMgrV;

            }
            else
            {
                _mgr = m_MdlMgrH;

            }
            if (_mgr.TestModel_LLL(_lVlb))
            {

                _ret = _mgr.m_LModel[_mgr.m_LModel.Count - 1];
                _mgr.LockModel(_ret);
                _mgr.LockModel(_ret);

            }


            return _ret;
        }

        /// <summary>
        /// Gives the start of a piece on the second bar. Normally that is oldvalue, the length
        /// already placed. When inverted, the piece ends where the previous one began, counting
        /// back from total. With total 9, a 4 at 0 moves to 9 - 0 - 4 = 5, and the next piece 5 at
        /// 4 moves to 9 - 4 - 5 = 0.
        /// </summary>
        private float GetPositionOfNoom (float total, float oldvalue, float addedValue)
        {

            if (m_InvertSubtraction)
            {

                return total - oldvalue - addedValue;
            }

            return oldvalue;
        }

        /// <summary>
        /// Only the text before "=" is parsed; unless splitting on "=" leaves exactly two non-empty
        /// parts, an empty list comes back. Every term must pass int.Parse, which accepts
        /// surrounding spaces but throws on letters.
        /// </summary>
        public List<ValuableBase> CreateLVlb(string _eqt, bool _vertical)
        {
            List<ValuableBase> _lmdlb = new List<ValuableBase>();

            string[] _lEqtClean = _eqt.Trim(' ').Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (_lEqtClean.Length == 2)
            {
                string _lEqt0 = _lEqtClean[0];
                string _lEqt1 = _lEqtClean[1];

                // Plus
                List<string> _lU = _lEqt0.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Moins
                List<string> _lD = _lEqt0.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // CleanUp
                if (_lU.Count > 0)
                {
                    // Trace for "5 + 3 - 2": splitting on '+' gives "5 ", " 3 - 2", and splitting
                    // on '-' gives "5 + 3 ", " 2". The last plus part is cut at its first '-',
                    // which leaves "5 ", " 3 ".
                    if (_lU[_lU.Count - 1].Contains("-"))
                    {
                        List<string> _lUMD = _lU[_lU.Count - 1].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        _lU.RemoveAt(_lU.Count - 1);
                        _lU.Add(_lUMD[0]);
                    }
                }
                if (_lU.Count == 0)
                {
                    if (_lD.Count > 1)
                    {
                        _lU.Add(_lD[0]);
                        _lD.RemoveAt(0);
                    }
                }
                if (_lD.Count > 0)
                {
                    // A first minus part that contains '+' holds the added terms, so it is
                    // dropped; for "5 + 3 - 2" only " 2" remains.
                    if ((_lD[0].Contains("+")))
                    {
                        _lD.RemoveAt(0);
                    }
                }
                // For "9 - 4" the first minus part "9 " is the single added term already in _lU,
                // so it is removed, leaving " 4".
                if (_lD.Count > 1)
                {
                    if (_lU.Count == 1)
                    {
                        _lD.RemoveAt(0);
                    }
                }

                int _idxUp = 0;

                ValuableBase _vlbUp = null;

                if (_vertical)
                {
                    _vlbUp = this.m_VlbPrefabV;
                }
                else
                {
                    _vlbUp = this.m_VlbPrefabH;

                }

                int _idxLine = 0;

                int _idxLineD = 1;


                if (_lD.Count > 0)
                {

                    _idxLine = 1;
                    _idxLineD = 0;
                }

                // Added terms are laid end to end from 0: along y at x 0 when vertical, along x on
                // _idxLine when horizontal. For 5 and 3 the starts are 0 and 5.
                for (int i = 0; i < _lU.Count; i++)
                {
                    ValuableBase _vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(_vlbUp);

                    Vector3 _pos = Vector3.zero;

                    if (_vertical)
                    {
                        _pos.x = 0;
                        _pos.y = _idxUp;

                        _idxUp = _idxUp + int.Parse(_lU[i]);
                    }
                    else
                    {

                        _pos.x = _idxUp;
                        _pos.y = _idxLine;

                        _idxUp = _idxUp + int.Parse(_lU[i]);

                    }


                    _vlb.SetValue(int.Parse(_lU[i]), 1000f);
                    _vlb.transform.position = _pos;

                    _lmdlb.Add(_vlb);
                }

                // Length of the first bar (8 for "5 + 3 - 2"), used as total by GetPositionOfNoom.
                float _tmpTot = _idxUp;


                _idxUp = 0;
                // Subtracted terms go on the second bar (x 1 when vertical, line _idxLineD when
                // horizontal), with the running offset restarted at 0.
                for (int i = 0; i < _lD.Count; i++)
                {
                    ValuableBase _vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(_vlbUp);


                    Vector3 _pos = Vector3.zero;
                    int termValue = int.Parse(_lD[i]);
                    if (_vertical)
                    {
                        _pos.x = 1;
                        _pos.y = GetPositionOfNoom(_tmpTot, _idxUp, termValue);

                        _idxUp = _idxUp + int.Parse(_lD[i]) ;
                    }
                    else
                    {

                        _pos.x = GetPositionOfNoom(_tmpTot, _idxUp, termValue);
                        _pos.y = _idxLineD;
                        _idxUp = _idxUp + int.Parse(_lD[i]) ;
                    }
                    _vlb.SetValue(int.Parse(_lD[i]), 1000f);
                    _vlb.transform.position = _pos;

                    _lmdlb.Add(_vlb);
                }




                // The slot value is the added terms minus the subtracted ones: 5 + 3 - 2 = 6.
                int _val = 0;
                for (int i = 0; i < _lU.Count; i++)
                {
                    _val = _val + int.Parse(_lU[i]);
                }

                for (int i = 0; i < _lD.Count; i++)
                {
                    _val = _val - int.Parse(_lD[i]);
                }

                ModelPointi _mdlPp = null;

                if (_vertical)
                {
                    _mdlPp = instantiator.InstantiatePrefabForComponent<ModelPointi>(m_SlotPrefabV);

                }
                else
                {
                    _mdlPp = instantiator.InstantiatePrefabForComponent<ModelPointi>(m_SlotPrefabH);

                }
                _mdlPp.SetValue(_val, -1f);

                Vector3 _pos2 = Vector3.zero;
                if (_vertical)
                {
                    _pos2.x = 1;
                    // The slot follows the last subtracted term. For "5 + 3 - 2" it starts at 2,
                    // or at 8 - 2 - 6 = 0 when inverted. With no subtracted terms it starts at 0
                    // either way, because the total equals the value.
                    _pos2.y = GetPositionOfNoom(_tmpTot,_idxUp,_val);

                }
                else
                {

                    _pos2.x = GetPositionOfNoom(_tmpTot, _idxUp, _val);
                    // In horizontal layout the slot sits on the bottom bar's line, not the top
                    // bar's.
                    _pos2.y = _idxLineD;
                }
                _mdlPp.transform.position = _pos2;

                _lmdlb.Add(_mdlPp);

            }

            return _lmdlb;

        }
    }

}
