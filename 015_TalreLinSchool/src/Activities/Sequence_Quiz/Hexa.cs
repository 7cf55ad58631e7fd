/*
 * Displays one number as a child valuable inside a hexagon or circle tile, or a text placeholder
 * for a blank tile. The child is either built from a prefab that m_VlbBk returns for m_Type, or
 * adopted ready-made through SetVlb, and it always sits at the origin of m_Root, where PackContent
 * fits it into m_BxCol. SetValue(float) is the main path: with no child it builds one, and the
 * build calls back into SetValue(float) with the child now present, so the value is forwarded and
 * packed. SetColor tints whichever sprite the last SetHexaMode or SetCircleMode call chose.
 */
using System;
using DG.Tweening;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class Hexa : ValuableBase
    {
        [Inject] private ValueableBk m_VlbBk;

        [SerializeField] private GameObject m_Root;
        [SerializeField] private BoxCollider m_BxCol;
        [SerializeField] private SpriteRenderer m_SpriteRnd;
        /// <summary>
        /// Current child valuable under m_Root; null until one is built or adopted, and again after
        /// Clear.
        /// </summary>
        private ValuableBase m_Vlb;

        /// <summary>
        /// Key passed to m_VlbBk.GetVlb; replaced only when a lookup for a new type succeeds, or by
        /// SetType.
        /// </summary>
        private string m_Type = "Chiffres2";
        public bool m_IsLock = true;
        private string m_Placeholder = "…";

        [SerializeField] private SpriteRenderer m_HexaSprite;
        [SerializeField] private SpriteRenderer m_CircleSprite;

        public void SetHexaMode()
        {
            m_HexaSprite.gameObject.SetActive(true);
            m_SpriteRnd = m_HexaSprite;
            m_CircleSprite.gameObject.SetActive(false);
        }

        public void SetCircleMode()
        {
            m_CircleSprite.gameObject.SetActive(true);
            m_SpriteRnd = m_CircleSprite;
            m_HexaSprite.gameObject.SetActive(false);
        }

        public void SetColor(Color _col)
        {
            m_SpriteRnd.color = _col;
        }

        public string Type => m_Type;

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            base.SetValue(_value, _valueMax);
            if (m_Vlb != null)
            {
                m_Vlb.SetValue(_value);
                PackContent();
            }
            else
                SetValue(Mathf.RoundToInt(_value), m_Type);
        }

        /// <summary>
        /// Does nothing when the bank has no prefab for _type, so m_Type and the current child stay
        /// as they were.
        /// </summary>
        public void SetValue(int _value, string _type)
        {
            var prefab = m_VlbBk.GetVlb(_type);
            if (prefab != null)
            {
                m_Type = _type;
                SetValue_LL(_value, prefab);
            }
        }

        public void SetValueToPlaceHolder()
        {
            if (m_Vlb == null)
                SetValue(-1, m_Type);

            var tg = m_Vlb.GetComponentsInChildren<TextMesh>();
            if (tg == null || tg.Length < 1)
                return;
            tg[0].text = m_Placeholder;
        }

        public void Refresh()
        {
            SetValue(IntValue, m_Type);
        }

        private void SetValue_LL(int _value, ValuableBase _prefab)
        {
            m_Root.ClearAllChild();
            m_Vlb = null;
            m_Vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
            m_Vlb.transform.SetParent(m_Root.transform);
            m_Vlb.transform.localPosition = Vector3.zero;
            // With m_Vlb now set, this resolves to SetValue(float), which forwards the value to
            // the new child and packs it.
            SetValue(_value);
        }

        public void SetVlb(ValuableBase _vlb)
        {
            m_Root.ClearAllChild();
            m_Vlb = null;
            m_Vlb = _vlb;
            m_Vlb.gameObject.DestroyAll<BoxCollider>(true);
            m_Vlb.transform.SetParent(m_Root.transform);
            m_Vlb.transform.localPosition = Vector3.zero;
            SetValue(m_Vlb.IntValue);
        }

        private void PackContent()
        {
            var pk = new Packer(m_BxCol);
            pk.m_FitScale = true;
            pk.m_AllowReduce = true;
            pk.m_AllowFill = true;
            pk.Pack(m_Vlb.LChild);
            pk = null;
        }


        public void Clear()
        {
            m_Value = 0;
            m_Root.ClearAllChild();
            m_Vlb = null;
        }

        /// <summary>
        /// Sets the base value to -1 without touching the child; with _refresh true, the child is
        /// rebuilt from the new type at the current IntValue.
        /// </summary>
        public void SetType(string _type, bool _refresh = false)
        {
            m_Type = _type;
            base.SetValue(-1);
            if (_refresh)
                Refresh();
        }
    }
}
