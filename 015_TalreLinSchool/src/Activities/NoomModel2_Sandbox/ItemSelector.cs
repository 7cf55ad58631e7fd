using System;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Window;
using UnityEngine;
using VALROVIA.Core.Math;


namespace TalreLin.School.Activities.NoomModel2_Sandbox {
    /// <summary>
    /// Palette that picks the ItemBase used by every pipe model; scale animation opens and closes
    /// it.
    /// </summary>
    public class ItemSelector : MonoBehaviour {


        [SerializeField] List<PipeMdl> m_PipeModels=new List<PipeMdl>();
        [SerializeField] List<ItemBase> m_LItem=new List<ItemBase>();
        [SerializeField] OngletMgr m_OngletMgr;
        [SerializeField] GameObject   m_Root;
        private int                   m_defaultItemIndex = 0;

        ActionMgr   m_ActMgr=new ActionMgr();
        bool        m_IsOpen;
        bool        m_IsLoaded;
        bool        m_IsInitialized;
        public bool IsOpen   { get { return m_IsOpen; } }

        /// <summary> LISTENING TO Base.OnItemSelected </summary>
        public Action<ItemBase> m_OnItemSelected;

        /// <summary> LISTENING TO Base.OnItemSelected </summary>
        public EventItmB         m_EvtItemSelected;

        public event Action<bool> OnToggled;
        public event Action<bool> OnToggleAnimationComplete;

        void Start(){
            m_ActMgr.Start();
            LoadItems();
            // Applies the first item only when SetDefaultItem has not already picked one.
            if (!m_IsInitialized && m_LItem.Count > 0)
            {
              SetItem(m_LItem[0]);
            }
        }


        public void SetDefaultItem(int _which)
        {
          LoadItems();
         
          m_defaultItemIndex = _which;
          // An out-of-range index is ignored and leaves the palette uninitialised, so Start then
          // picks item 0.
          if (m_LItem.Count > _which)
          {
            SetItem(m_LItem[_which]);
            m_IsInitialized = true;
          }
        }

        public void ResetToDefaultItem()
        {
          // No bounds check; throws when the items list is empty.
          SetItem(m_LItem[m_defaultItemIndex]);
        }


        private void LoadItems()            // called by Start, or by SetDefaultItem when external scripts such as 
                                            // SandBoxModelIntroActivityController call it before Start
        {
          // Guard keeps touch handlers from being added again when both SetDefaultItem and Start
          // run.
          if (m_IsLoaded) return;
          
          m_LItem.Clear();                // doing some legacy .. there should be no items in m_LItem
                                          // (not until I made this a private function, which is not possible that it's already
                                          // been called since Start is what calls it
          
          
          //Fill and register item event
          m_LItem.AddRange(m_Root.GetComponentsRecu<ItemBase>());
          for (int i = 0; i < m_LItem.Count; i++) {

              if (m_LItem[i].Tch != null) {
                  m_LItem[i].Tch.AddTouchDown<ItemBase>(SetItem);
                  // Picking an item also closes the palette.
                  m_LItem[i].Tch.m_TouchDown += Close;    //careful not to add more than once
              }
          }

          m_IsLoaded = true;          // Items will be laoded once officially, and this insures only that

        }

        public void SetItem(ItemBase _itm) { 

            foreach (var item in m_PipeModels) {
                item.m_ItemBase               = _itm;
                item.m_RndPicto.GetMat().mainTexture = _itm.GetPipeIcon; 
                item.m_Text.text              = _itm.Text; 
            }

            if (m_OnItemSelected != null)
                m_OnItemSelected (_itm);
            if (m_EvtItemSelected != null)
                m_EvtItemSelected.Invoke (_itm);
        }

        // Toggle the palette by playing the animation
        public void Toggle () {
          
            // Clearing stops a half-played animation; the new one starts from the current scale.
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(!m_IsOpen));

            if (OnToggled != null) {
                // Open_LL has already flipped m_IsOpen, so listeners get the state opposite to the
                // new one.
                OnToggled (!m_IsOpen);
            }
                

        }

        public void Open()
        {
            if (m_IsOpen) return;
            
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(true));   
        }

        public void Close()
        {
            if(!m_IsOpen) return;
                
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(false));
        }
            
        /// <summary> ANIMATION FOR Pallet Appearing </summary>
        ActionBase Open_LL (bool _value) {
          
            // State flips at once, before the animation ends, so Open and Close checks see the
            // target state.
            m_IsOpen                       = _value;

            float f1                       = m_Root.transform.localScale.x;
            float f2                       = m_IsOpen ? 1 : 0;
          
            ActionSerie l_asr              = new ActionSerie();

            var ActInt                     = new ActionInterpolate(Ease.Linear, f1, f2, 0.35f);
            ActInt.m_UpdateValue          += delegate {
              m_Root.transform.localScale  = Vector3.one * ActInt.GetValue();

              // Tabs refresh only while opening and once scale is above zero.
              if (_value && m_Root.transform.localScale != Vector3.zero) {
                m_OngletMgr.Refresh();
              }
            };
          
            ActionDelegate l_adl           = new ActionDelegate();
            l_adl.StartActionEvent        += delegate {  

              if (OnToggleAnimationComplete != null) {
                  // Runs after the scale animation in the series.
                  OnToggleAnimationComplete(m_IsOpen); // must come here not in Toggle, as Toggle doesn't know when it's complete
              }
            };


            l_asr.AddAction(ActInt);
            l_asr.AddAction(l_adl);

            return l_asr;
        }

        void Update () {
            m_ActMgr.Update();  // the only reason this is here is because there's an animation to open the palette
        }
    }
}
