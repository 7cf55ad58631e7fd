/*
 * Shows a row of valuables for a list of numbers, with a stretched strip behind them. SetObj
 * clears the old row and creates one prefab per number under m_Root through the injected Zenject
 * instantiator. ComputeLPos then lines the objects up. SetObj measures the row and passes its
 * width, in m_Root's local units, to ComputeObjSize, which sizes m_Slice and places m_Debut and
 * m_Fin at its two ends.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenject;

using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities._Quarantine.Pattern.Scripts
{
    public class Objectif : MonoBehaviour
    {
        public List<GameObject> m_LObj = new List<GameObject>();
        public GameObject m_Root;
        public GameObject m_Debut;
        public Renderer m_Slice;
        public GameObject m_Fin;
        public void Clear()
        {
            for (int i = 0; i < m_LObj.Count; i++)
            {
                Destroy(m_LObj[i]);
            }
            m_LObj.Clear();
            m_Root.ClearAllChild();
        }
        public void ComputeLPos()
        {
            Bounds PreviousBounds;
            float OffsetX;
            int i;

            OffsetX = 0;
            i = 0;
            // Each object is centered after adding half its rendered width, and the other half is
            // added after it. Dividing by m_Root's world x scale turns world widths into local
            // ones. Widths 2 and 4 at scale 1 give x positions 1 and 4.
            while (i < m_LObj.Count)
            {
                PreviousBounds = m_LObj[i].BoundsRender();
                OffsetX += (PreviousBounds.size.x * 0.5f) / m_Root.transform.lossyScale.x;
                m_LObj[i].transform.localPosition = new Vector3(OffsetX, 0, 0);
                OffsetX += (PreviousBounds.size.x * 0.5f) / m_Root.transform.lossyScale.x;
                i++;
            }
        }
        public void SetObj(List<int> _Lv, GameObject _Vlb)
        {
            Clear();
            m_VlbPrefab = _Vlb;
            for (int i = 0; i < _Lv.Count; i++)
            {
                var _Go = Compute(_Lv[i]);
                m_LObj.Add(_Go);
            }
            ComputeLPos();
            Bounds BdsRender = m_Root.BoundsRender();
            ComputeObjSize(BdsRender.size.x / m_Root.transform.lossyScale.x);
        }
        GameObject m_VlbPrefab;

        private GameObject Compute(int _N)
        {
            GameObject go = instantiator.InstantiatePrefab(m_VlbPrefab);

            go.transform.parent = m_Root.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one * 0.5f;
            go.transform.localRotation = Quaternion.identity;

            go.GetComponent<Valuable>().SetValue(_N);
            return go;
        }


        /// <summary>
        /// The slice is stretched to _size and its texture is set to repeat _size times across.
        /// Both markers are placed from the slice's center and scale, so with _size 6, m_Debut
        /// lands at x -3 and m_Fin at 3.
        /// </summary>
        public void ComputeObjSize(float _size)
        {
            {
                Vector3 vec = m_Slice.transform.localScale;
                vec.x = _size;
                m_Slice.transform.localScale = vec;
        }
            m_Slice.material.mainTextureScale = new Vector2(_size, 1);
            m_Slice.transform.localPosition = Vector3.zero;
            {
                Vector3 vec = m_Slice.transform.localPosition;
                vec.x -= m_Slice.transform.localScale.x * 0.5f;
                m_Debut.transform.localPosition = vec;
            }
            {
                Vector3 vec = m_Slice.transform.localPosition;
                vec.x += m_Slice.transform.localScale.x * 0.5f;
                m_Fin.transform.localPosition = vec;
            }

        }

        private Touchable m_Tch;

        [Inject]
        private IInstantiator instantiator;

    }
}
