/*
 * Variant of ModelBase whose plus signs ignore X blocks, whose minus sign has no XRay copy, and
 * whose minus is placed from where the two bars start or end.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model
{
    public class ModelIntro : ModelBase
    {

        /// <summary>
        /// Places a plus at every block followed by another in its column, X blocks included, and a
        /// minus whenever there are at least two columns.
        /// </summary>
        protected override void ComputeSigns_LL(List<ValuableBase> _lVlb)
        {


            for (int i = 0; i < m_LKeys.Count; i++)
            {
                for (int j = 0; j < m_DCol[m_LKeys[i]].Count - 1; j++)
                {
                    m_LSign.Add(AddPlus(m_DCol[m_LKeys[i]][j]));
                }
            }
            if (m_LKeys.Count > 1)
            {
                AddMoins();
            }

        }



        /// <summary>
        /// x is halfway between the first blocks of the two columns. When both columns start at the
        /// same y, the minus sits half of the second column's SumLVlb above that start, so a start
        /// of 0 with SumLVlb 4 gives y 2. Otherwise, when their top ends match, it sits half of
        /// SumLVlb below that top. If neither holds, y stays at the first column's first block.
        /// </summary>
        protected override GameObject AddMoins()
        {
            GameObject _moins = instantiator.InstantiatePrefab(m_MoinsPrefab);
            _moins.transform.parent = m_Root.transform;

            ValuableBase _vlbD = m_DCol[m_LKeys[1]][m_DCol[m_LKeys[1]].Count - 1];
            ValuableBase _vlbU = m_DCol[m_LKeys[0]][m_DCol[m_LKeys[0]].Count - 1];
            Vector3 _x0U = m_DCol[m_LKeys[0]][0].transform.position ;
            Vector3 _x0D = m_DCol[m_LKeys[1]][0].transform.position;
            Vector3 _posRefU = _vlbU.transform.position + new Vector3(0, _vlbU.Value, 0);
            Vector3 _posRefD = _vlbD.transform.position + new Vector3(0, _vlbD.Value, 0);




            List<ValuableBase> _lU = m_DCol[m_LKeys[0]];
            List<ValuableBase> _lD = m_DCol[m_LKeys[1]];
            Vector3 _pos = _lU[0].transform.position;
            _pos.x = (_lU[0].transform.position.x + _lD[0].transform.position.x) * 0.5f;


            if(_x0U.y==_x0D.y)
            {
                _pos.y += ModelUtils.SumLVlb(_lD) * 0.5f;
            }
            else if (_posRefU.y == _posRefD.y)
            {

                _pos.y = _posRefD.y - ModelUtils.SumLVlb(_lD) * 0.5f;
            }


            _pos.z += -1f;
            _moins.transform.position = _pos;

            return _moins;
        }

    }

}
