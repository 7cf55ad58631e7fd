/*
 * A touchable that steps to the next entry of m_LValue on every touch. It shows the matching
 * texture from m_LTexture on m_Rnd and raises m_EvtOnChanged with the new value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableValueSelector<T> : Touchable
    {
        [SerializeField]
        public UnityEvent<T> m_EvtOnChanged;

        [SerializeField]
        Renderer m_Rnd;

        
        [SerializeField]
        public List<Texture2D> m_LTexture = new List<Texture2D>();
        [SerializeField]
        public List<T> m_LValue = new List<T>();
        
        
        [SerializeField]
        int m_CurrentIdx = 0;
        // Start is called before the first frame update
        void Start()
        {
            UpdateRnd();
        }

        override public void OnTouchDown()
        {
            // The index wraps around: with three values, index 2 goes back to 0. An empty value
            // list throws on the modulo.
            m_CurrentIdx += 1;
            m_CurrentIdx %= m_LValue.Count;
            
            UpdateRnd();
            ValueChanged();
        }

        protected virtual void ValueChanged()
        {
            m_EvtOnChanged?.Invoke(GetCurrentValue());
        }

        public virtual T GetCurrentValue()
        {
            return m_LValue[m_CurrentIdx];
        }

        protected virtual void UpdateRnd()
        {
            // The texture list must share indices with the value list, since both are read with
            // the same index.
            m_Rnd.GetMat().mainTexture = m_LTexture[m_CurrentIdx];
        }
    }
}
