/*
 * Cycles on touch through parallel lists of textures and prices. The current pair is shown on
 * m_Rnd and m_TextPrice and handed to m_VM through SetObj, which sets the price VendingMachine
 * charges. m_LPrice is read at the same index as m_LTex, so it needs at least as many entries; the
 * index wraps by m_LTex.Count.
 */
using UnityEngine;


namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class VendingOutput : MonoBehaviour
    {
        [SerializeField] private VendingMachine m_VM;
        [SerializeField] private Touchable m_Tch;
        [SerializeField] private TextMesh m_TextPrice;
        [SerializeField] private Renderer m_Rnd;

        [SerializeField] private System.Collections.Generic.List<Texture2D> m_LTex = new System.Collections.Generic.List<Texture2D>();
        [SerializeField] private System.Collections.Generic.List<float> m_LPrice = new System.Collections.Generic.List<float>();
        private int m_CurrentIdx = 0;

        #region Method

        #region Public method
        public float m_Fct = 1f;

        #endregion
        #region Calcul
        void Start()
        {
            m_Tch.m_TouchUp += Next;
            Compute();
        }

        void Next()
        {
            m_CurrentIdx = (m_CurrentIdx + 1) % m_LTex.Count;
            Compute();
        }

        private void Compute()
        {
            Refresh();

            m_VM.SetObj(m_LTex[m_CurrentIdx], m_LPrice[m_CurrentIdx]);
        }

        void Refresh()
        {
            m_Rnd.GetMat().mainTexture = m_LTex[m_CurrentIdx];
            // Scaled by this component's own m_Fct, which is separate from the machine's.
            m_TextPrice.text = (m_LPrice[m_CurrentIdx] * m_Fct).ToString();
        }

        #endregion Calcul
        #endregion Method
    }
}
