/*
 * Draws an integer value as a row of dice sprites, one die per full ten and one more for the
 * remainder. Compute clears the old dice when m_ClearOnChange is set, adds the new ones, spaces
 * them out, packs them under m_Root and recomputes the renderer anchor. Each die gets a child copy
 * on the XRay layer tinted with m_XrayColor. SetDecompositionAnimationValue lays two extra dice
 * over the first die to show a value split in two, replacing the previous pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableDede : ValuableBase
    {
        /// <summary>
        /// Indexed by the die's value, so it needs entries up to index 10.
        /// </summary>
        [SerializeField]
		private List<Sprite> m_LSprites;
		[SerializeField]
		private GameObject m_Root;
		[SerializeField]
		private RendererAnchor m_RA;
        /// <summary>
        /// Holds the two overlay dice from the last decomposition so the next call can destroy
        /// them.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_LDecompositionSprites;

        [SerializeField]
        private Color m_XrayColor;

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            m_ValueMax = _valueMax;
            // The value is rounded to an integer before drawing.
            Compute(Mathf.RoundToInt(_value));
        }
		
		protected virtual void Clear()
		{
			if (m_Root != null) {
				m_Root.gameObject.ClearAllChild();
			}
			m_LChild.Clear ();
			m_OnClicked = null;
		}
		
		protected virtual void Compute(int _Value)
		{
			if (m_ClearOnChange)
			{
				// Without clearing, new dice are added to the dice already in m_LChild.
				Clear ();
			}
			
			m_Value = _Value;

			// For example 27 gives tenCount 2 and mod 7, so three dice showing 10, 10 and 7 are
			// created; 0 creates none.
			int tenCount = Mathf.FloorToInt(_Value / 10f);
			int mod = _Value % 10;
						
			for (int i = 0; i < tenCount; ++i)
			{
				m_LChild.Add(CreateDice_LL(10));
			}

			if (mod > 0)
			{
				m_LChild.Add(CreateDice_LL(mod));
			}

			ComputeLPos();
            PackAllChilds(m_Root);
            m_RA.Compute();
		}
		
		private void ComputeLPos()
		{
            for (int i = 0; i < m_LChild.Count; ++i)
            {
                Vector3 pos = Vector3.zero;

                // Each die is 2.25 units to the right of the last: x is 0, 2.25, 4.5 for three
                // dice.
                pos.x = i * 2 + i * 0.25f;
                m_LChild[i].transform.localPosition = pos;
            }
		}
		
		protected GameObject CreateDice_LL(int _value)
		{
			GameObject subDede = new GameObject("SubDede_" + _value);
            GameObject subDedexRay = new GameObject("SubDedeXRay_" + _value);
            SpriteRenderer sp = subDede.AddComponent<SpriteRenderer>();
            SpriteRenderer xraySp = subDedexRay.AddComponent<SpriteRenderer>();

            // The value picks the sprite directly, so the die for 7 uses m_LSprites[7].
            sp.sprite = m_LSprites[_value];
            xraySp.sprite = m_LSprites[_value];
            xraySp.color = m_XrayColor;
            Debug.Log("setting parent:" + m_Root.transform.gameObject);
            subDede.transform.SetParent(m_Root.transform);
            // The X-ray copy is a child of the die, so it moves and scales with it.
            subDedexRay.transform.SetParent(subDede.transform);

            subDedexRay.layer = LayerMask.NameToLayer("XRay");

            return subDede;
		}

        public override void SetDecompositionAnimationValue(int _from, int _current)
        {
            int first = 0;
            int second = 0;

            ComputeDecompositionAnimationValue(ref first, ref second, _from, _current);
            
            // When the split has no second part, the plain value is drawn instead.
            if (second == 0)
            {
                SetValue(_current);
                return;
            }

            if(m_LChild.Count != 1)
            {
                Debug.Log("PackAllChilds should have created one only child");
            }

            // The old pair is destroyed only when exactly two are stored; otherwise a new list is
            // started.
            if (m_LDecompositionSprites == null || m_LDecompositionSprites.Count != 2)
            {
                m_LDecompositionSprites = new List<GameObject>(2);
            }
            else
            {
                Destroy(m_LDecompositionSprites[0]);
                Destroy(m_LDecompositionSprites[1]);

                m_LDecompositionSprites.Clear();
            }
            GameObject go;
            
            go = CreateDice_LL(first);
            go.transform.parent = m_LChild[0].transform;
            // A z of -0.01 puts the overlays just in front of the first die; the second sits 2
            // units above it.
            go.transform.localPosition = new Vector3(0,0,-0.01f);
            m_LDecompositionSprites.Add(go);
            
            go = CreateDice_LL(second);
            go.transform.parent = m_LChild[0].transform;
            go.transform.localPosition = new Vector3(0,2,-0.01f);

            m_LDecompositionSprites.Add(go);
            
        }
    }
}
