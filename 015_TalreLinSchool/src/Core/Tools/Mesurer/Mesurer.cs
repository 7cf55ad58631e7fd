/*
 * A measuring bar of adjustable length with numbered labels. SetSize stretches the renderer's y
 * scale and texture tiling to the size, asks the RendererAnchor to recompute, then grows or
 * shrinks the label list to one label per whole unit. Labels start hidden, are numbered from 1,
 * and sit one unit apart at x offset m_XTextDecal. Display and DisplayAll switch their visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Mesurer
{
	public class Mesurer : MonoBehaviour {
        [Inject]
        private DiContainer injector;

		[SerializeField]
        private GameObject m_Root = null;

		[SerializeField]
		private RendererAnchor m_RA = null;
		
		//Mesure
        [SerializeField]
        private Renderer m_Rnd = null;

        [SerializeField]
        private float m_Size;

        public float Size {
            get { return m_Size; }
        }

        [SerializeField]
        private GameObject m_TextPrefab = null;

        [SerializeField]
        private List<TextMesh> m_LText = new List<TextMesh>();

        //Decal du text pour le centrer sur les barres
        [SerializeField]
        private float m_XTextDecal = -0.5f;

        /// <summary>
        /// Texture tiling and y scale get the same value, so the texture repeats once per unit of
        /// length.
        /// </summary>
        public void SetSize(float _size) {
            m_Size = _size;
            m_Rnd.GetMat().mainTextureScale = new Vector2(1, m_Size);

            var t_scale = m_Rnd.transform.localScale;
            t_scale.y = Size;
            m_Rnd.transform.localScale = t_scale;
            
            m_RA.Compute();

            UpdateText();
        }

        private void UpdateText() {
            // The label count follows the floor of the size: going from 5.7 (5 labels) to 3.2
            // removes the top two.
            var nbText = Mathf.FloorToInt(m_Size) - m_LText.Count;
            if (nbText > 0) {
                AddText(nbText);
            } else if (nbText < 0) {
                RemoveText(-nbText);
            }
        }

        private void AddText(int _v) {
            var nbText = m_LText.Count;
            for (var i = 0; i < _v; i++) {
                var go = injector.InstantiatePrefab(m_TextPrefab);
                go.transform.parent = m_Root.transform;
                // Numbering continues after the existing labels; with 3 present, new labels read
                // 4, 5 and so on, at local y 4, 5.
                var cpt = nbText + i + 1;
                go.transform.localPosition = new Vector3(m_XTextDecal, cpt);
                var txt = go.GetComponent<TextMesh>();
                txt.text = cpt.ToString();
                go.SetActive(false);
                m_LText.Add(txt);
            }
        }

        /// <summary>
        /// Labels are removed from the end, so the highest numbers go first.
        /// </summary>
        private void RemoveText(int _v) {
            for (var i = 0; i < _v; i++) {
                var idx = m_LText.Count - 1;
                // The label's whole GameObject is destroyed here, not only its TextMesh
                // component.
                Destroy(m_LText[idx].gameObject);
                m_LText.RemoveAt(idx);
            }
        }

        public void Display(int _value, bool _display) {
            // _value is 1-based and clamped into range, so 0 targets label 1 and a value past the
            // end targets the last label. At least one label must exist for the list access to
            // succeed.
            var i = Mathf.Clamp(_value - 1, 0, m_LText.Count - 1);
            m_LText[i].gameObject.SetActive(_display);
        }

        public void DisplayAll(bool _value) {
            for (var i = 0; i < m_LText.Count; i++) {
                Display(i + 1, _value);
            }
        }

	}
}
