/*
 * Re-applies a serialized value of type T whenever the UI locale's culture changes, and a sprite
 * variant puts that value on a SpriteRenderer. Start applies the current culture once. After that,
 * Update reads m_LocaleManager.CurrentLocaleUI every frame, and Compute_LL calls SetLanguage_LL
 * only when that culture differs from m_CurrentCulture. SetLanguage_LL records the culture, passes
 * the item to Refresh for subclasses, then raises m_OnChangeItm and m_EvtChangeItm.
 */
using UnityEngine;
using System;
using System.Globalization;
using VALROVIA.Glocalization;
using UnityEngine.Events;
using Zenject;

namespace TalreLin.School.Localization.AutoLangage
{
    public class AutoLanguageBase<T> : MonoBehaviour
    {
        #region FIELDS
        [Inject] protected LocaleManager m_LocaleManager;

        protected CultureInfo m_CurrentCulture;
        
        [SerializeField] protected T m_DefaultItm;
        #endregion
        #region PROPERTIES

        public T Key { get => m_DefaultItm; set => m_DefaultItm = value; }
        #endregion
        #region EVENTS

        public Action<T> m_OnChangeItm;
        public UnityEvent<T> m_EvtChangeItm;
        #endregion
        
        #region METHODS
        void Start()
        {
            SetLanguage_LL(m_LocaleManager.CurrentLocaleUI.CultureInfo);
        }
        //Check if m_LocaleManager.CurrentLocaleUI Change
        private void Update()
        {
            if(m_LocaleManager != null)
                Compute_LL((CultureInfo)m_LocaleManager.CurrentLocaleUI);
            
        }
        //Check if m_CurrentCulture Change
        protected virtual void Compute_LL(CultureInfo _culture)
        {
            // Nothing runs in frames where the culture is unchanged, so listeners fire once per
            // change rather than every frame.
            if (m_CurrentCulture != _culture)
            {
                SetLanguage_LL(_culture);
            }
        }
        //Set new culture then Refresh the T value
        protected virtual void SetLanguage_LL(CultureInfo _culture)
        {
            m_CurrentCulture = _culture;
            // The value handed on is always the serialized m_DefaultItm, with no per-culture
            // lookup here; any culture-specific choice happens in Refresh overrides or in
            // listeners.
            T itm = m_DefaultItm;

            Refresh(itm);

            if(m_OnChangeItm != null) { m_OnChangeItm(itm); }
            if (m_EvtChangeItm != null) { m_EvtChangeItm.Invoke(itm); }

        }
        //Refresh our T and init our value
        protected virtual void Refresh(T _itm)
        {

        }
        #endregion
    }
    
    
    public class SpriteAutoLanguage : AutoLanguageBase<Sprite>
    {
        #region FIELDS
        [SerializeField] SpriteRenderer m_SptRnd;
        #endregion
        #region METHODS
        //Override the refresh method to set the new value of our T to this specific component
        protected override void Refresh(Sprite _itm)
        {
            base.Refresh(_itm);
            // m_SptRnd must be assigned in the inspector, because this runs from Start onward.
            m_SptRnd.sprite = _itm;
           
        }
        #endregion
    }
}
