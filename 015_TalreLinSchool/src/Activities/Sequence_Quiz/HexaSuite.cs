/*
 * Builds and manages a row of Hexa tiles for a sequence question. Compute turns each input string
 * into one tile. A number becomes a locked grey tile showing that value. Anything else becomes a
 * touchable, unlocked tile showing the placeholder. The tiles are then laid out in a zigzag under
 * m_Root. Touching an unlocked tile selects it, which highlights it and reports it through
 * m_OnHexaSelected, and GetResult reads every tile's value back in order.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class HexaSuite : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;

        [SerializeField] private float selectedHexaOffsetZ = 0.2f;
        [SerializeField] private RendererAnchor m_Root;
        [SerializeField] private Hexa m_HexaPrefab;
        [SerializeField] private List<Hexa> hexas = new List<Hexa>();
        public Action<Hexa> m_OnHexaSelected;

        private Hexa currentHexa;

        public List<Hexa> Hexas => hexas;

        public Hexa CurrentHexa => currentHexa;

        /// <summary>
        /// Restores the previously selected tile (z offset undone, white, scale 1) before raising,
        /// greening and enlarging the new one; DOKill stops any running tween so two scale tweens
        /// never compete. Reselecting the same tile adds and then removes the offset, so its
        /// position ends unchanged.
        /// </summary>
        public void SelectHexa(Hexa _h)
        {
            if (currentHexa != null)
            {
                currentHexa.transform.localPosition += new Vector3(0f, 0f, selectedHexaOffsetZ);
                currentHexa.transform.DOKill();
                currentHexa.SetColor(Color.white);
                currentHexa.transform.DOScale(Vector3.one, 0.25f);
            }

            currentHexa = _h;
            currentHexa.transform.localPosition -= new Vector3(0f, 0f, selectedHexaOffsetZ);
            currentHexa.SetColor(Color.green);
            currentHexa.transform.DOKill();
            currentHexa.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.OutBack);
            m_OnHexaSelected?.Invoke(currentHexa);
        }

        /// <summary>
        /// which must be a valid index into hexas, or the list indexer throws.
        /// </summary>
        public void SelectHexa(int which)
        {
            SelectHexa(hexas[which]);
        }

        public void Compute(List<string> _LV, string _rep, bool _hexa)
        {
            Compute_LL(_LV, _rep, _hexa);
            ComputePositions_LL(hexas);
        }

        private void Compute_LL(List<string> _LV, string _rep, bool _hexa)
        {
            // Clears first so hexas holds only the tiles built from this _LV.
            Clear();
            for (int i = 0; i < _LV.Count; i++)
            {
                var hex = instantiator.InstantiatePrefabForComponent<Hexa>(m_HexaPrefab);
                if (!_hexa)
                    hex.SetCircleMode();

                var num = -1;
                // For example "7" gives a locked grey tile showing 7 in the _rep representation,
                // while "?" gives a touchable, unlocked placeholder tile.
                if (Int32.TryParse(_LV[i], out num))
                {
                    hex.SetValue(num, _rep);
                    hex.SetColor(Color.grey);
                    hex.m_IsLock = true;
                }
                else
                {
                    instantiator.InstantiateComponent<Touchable>(hex.gameObject).AddTouchDown<Hexa>(SelectHexa);
                    hex.SetType(_rep, false);
                    hex.m_IsLock = false;
                    hex.SetValueToPlaceHolder();
                }

                hex.transform.SetParent(m_Root.transform);
                hex.transform.localScale = Vector3.one;
                hex.transform.localPosition = Vector3.zero;
                hexas.Add(hex);
            }
        }

        private void ComputePositions_LL(List<Hexa> _lHexa)
        {
            for (int i = 0; i < _lHexa.Count; i++)
            {
                var p = Vector3.zero;
                // Tiles step 1.85 along x and odd indices sit 1.05 higher, giving (0,0),
                // (1.85,1.05), (3.7,0) for the first three.
                if (i % 2 == 0)
                    p = new Vector3(1.85f * i, 0f, 0f);
                else
                    p = new Vector3(1.85f * i, 1.05f, 0f);

                _lHexa[i].transform.localPosition = p;
            }

            // Called only after every tile has its final local position.
            m_Root.Compute();
        }

        public void Clear()
        {
            m_Root.gameObject.ClearAllChild();
            hexas.Clear();
        }

        public List<int> GetResult()
        {
            List<int> mResult = new List<int>();
            for (int i = 0; i < hexas.Count; i++)
            {
                mResult.Add(hexas[i].IntValue);
            }

            return mResult;
        }
    }
}
