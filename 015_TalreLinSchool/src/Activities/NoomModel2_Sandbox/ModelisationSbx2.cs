/*
 * Runs a modelling sandbox: pipes produce valuables, the two model managers announce each new
 * model, and every model gets an optional equation label, is locked into an answerable slot and is
 * wired to right and wrong feedback. ComputeConfig applies the config's pipe, equation, camera and
 * item selector options, and StartInternal subscribes to the trash and to both managers. Two
 * dictionaries tie the pieces together: m_DEqt maps each model to its equation label, and m_DSlot
 * maps the answerable returned by LockModel back to its model so the answer callbacks can find
 * that label. The trash's destroy event drops models from m_DEqt, and the equations button flips
 * visibility on every labelled model.
 */
using TalreLin.School.Core.Activities.Sandbox;
using DG.Tweening;
using TalreLin.School.Core.Tools.BitmapDrawing.Config;
using TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.Window;
using TalreLin.School.Core.Valuables.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
    public class ModelisationSbx2 : ActivitySandboxController<NoomModel2SandboxConfig>
    {
        /// <summary>
        /// Injected by Zenject; useDrawingTool forces the drawing tool on the main and horizontal
        /// selectors even when the config leaves DrawingTool off.
        /// </summary>
        [Inject] private Settings settings;

        [SerializeField] PipeMdl m_MPipe;
        [SerializeField] PipeMdl m_MPipeH;
        [SerializeField] GameObject m_GhostV;
        [SerializeField] GameObject m_GhostH;
        [SerializeField] ModelMgrBase m_MdlMgr;
        [SerializeField] ModelMgrBase m_MdlMgrH;

        [SerializeField] TextMesh m_EqtDsl;
        [SerializeField]
        ItemSelectorDsp m_ItmGhost;

        /// <summary>
        /// Starts false, so labels created before the first toggle are hidden; AddEqtDsp reads it
        /// for every new model.
        /// </summary>
        bool m_ShowEquation;
        public bool ShowEquation { get { return m_ShowEquation; } }

        /// <summary>
        /// Only models created while m_UseEquation was true appear here, so OnRight checks the key
        /// before touching a label.
        /// </summary>
        Dictionary<ModelBase, TextMesh> m_DEqt = new Dictionary<ModelBase, TextMesh>();
        /// <summary>
        /// Filled in AddEqtDsp with the object LockModel returns, which is the same object that
        /// later raises OnRightAnswer and OnWrongAnswer.
        /// </summary>
        Dictionary<IModelAnswerable, ModelBase> m_DSlot = new Dictionary<IModelAnswerable, ModelBase>();

        /// <summary>
        /// Overwritten by config.Equation in ComputeConfig; it only affects models created after
        /// that call.
        /// </summary>
        bool m_UseEquation = true;

        [SerializeField] ItemSelector m_ItemSelector;
        [SerializeField] ItemSelector m_ItemSelectorPipeH;
        [SerializeField] ItemSelector m_ItemSelectorPipeV;

        [SerializeField] OngletMgr m_ItemSelectorOngletMgr;
        [SerializeField] OngletMgr m_ItemSelectorPipeHOngletMgr;
        [SerializeField] OngletMgr m_ItemSelectorPipeVOngletMgr;

        [SerializeField] ModelisationSbx2DrawingToolWindow m_BitmapDrawingToolWindowMainSelector;
        [SerializeField] ModelisationSbx2DrawingToolWindow m_BitmapDrawingToolWindowPipeH;
        [SerializeField] ModelisationSbx2DrawingToolWindow m_BitmapDrawingToolWindowPipeV;

        [SerializeField] Trash trash;
        [SerializeField] private GameObject bracketsPipes;

        [SerializeField] ModelisationSbx2EquationsVisiblitly m_ToggleEquationsVisiblitlyButton;

        protected override void StartInternal()
        {
            base.StartInternal();
            trash.m_EvtDestroyGo.AddListener(OnModelDestroyed);
            m_MdlMgr.m_OnNewModel += AddEqtDsp;
            m_MdlMgrH.m_OnNewModel += AddEqtDsp;

            // Opening any one of the three item selectors closes the other two, so at most one
            // selector stays open.
            m_ItemSelector.OnToggled += (wasOpen) =>
            {
                if (!wasOpen)
                {
                    m_ItemSelectorPipeH.Close();
                    m_ItemSelectorPipeV.Close();
                }
            };

            m_ItemSelectorPipeH.OnToggled += wasOpen =>
            {
                if (!wasOpen)
                {
                    m_ItemSelector.Close();
                    m_ItemSelectorPipeV.Close();
                }
            };

            m_ItemSelectorPipeV.OnToggled += wasOpen =>
            {
                if (!wasOpen)
                {
                    m_ItemSelector.Close();
                    m_ItemSelectorPipeH.Close();
                }
            };
        }

        public void SetPointiContent(GameObject _go)
        {
            _go.GetComponentRecu<ModelPointi>().SetContent(m_ItmGhost.CurrentItem.Tex2D, m_ItmGhost.CurrentItem.Text);
        }

        /// <summary>
        /// Called by either model manager for every new model. The model is registered with the
        /// trash, optionally labelled, locked in the manager that owns it, and hooked to the answer
        /// callbacks. The code dereferences the Dragable and both BoxColliders without checks, so
        /// every model prefab must carry them.
        /// </summary>
        void AddEqtDsp(ModelBase _model)
        {

            trash.RegisterGO(_model.gameObject);

            // Any "?" in the model's text becomes "...", the placeholder OnRight later swaps for
            // the given answer.
            string eqt = _model.ToString();

            IModelAnswerable mdlAns;
            ValuableSpot vlbSpt;
            BoxCollider bColCnt;

            if (m_UseEquation)
            {
                TextMesh equation = instantiator.InstantiatePrefabForComponent<TextMesh>(m_EqtDsl);
                equation.text = eqt.Replace("?", "...");
                equation.transform.SetParent(_model.transform);
                // Vertical labels sit half a unit to the right of the model; horizontal ones are
                // centred along its length and 1.5 units below.
                if (_model.m_IsVertical)
                {
                    equation.transform.position = _model.GetMdlPos() + new Vector3(0.5f, 0, 0);
                }
                else
                {
                    equation.transform.position = _model.GetMdlPos() + new Vector3(_model.Size() * 0.5f, -1.5f, 0);
                }
                
                    // Dictionary.Add throws if the same model is announced twice.
                    m_DEqt.Add(_model, equation);

                
                _model.EquationTextAdded(equation);
                _model.ToggleEquationVisiblity(m_ShowEquation, false);
            }
                
            mdlAns = null;
            // A model not in the vertical manager's list is assumed to belong to the horizontal
            // manager.
            if (m_MdlMgr.m_LModel.Contains(_model))
            {
                mdlAns = m_MdlMgr.LockModel(_model);
            }
            else
            {
                mdlAns = m_MdlMgrH.LockModel(_model);
            }

            m_DSlot.Add(mdlAns, _model);

            vlbSpt = _model.gameObject.GetComponentRecu<ValuableSpot>();

            Dragable dragableCnt = _model.gameObject.GetComponentRecu<Dragable>();
            NumsAvoidance NAvd = _model.gameObject.GetComponentRecu<NumsAvoidance>();
            // NumsAvoidance stays off while a valuable hovers over the spot and comes back on when
            // it leaves or is computed, so dropped numbers are not pushed away.
            if (vlbSpt != null && NAvd != null)
            {
                vlbSpt.m_OnEnter += (Vlb) => { NAvd.enabled = false; };
                vlbSpt.m_OnExit += (Vlb) =>
                {
                    NAvd.enabled = true;
                };
                vlbSpt.m_OnCompute += (Vlb) =>
                {
                    NAvd.enabled = true;
                };
            }

            mdlAns.OnRightAnswer += OnRight;
            mdlAns.OnWrongAnswer += OnWrong;

            bColCnt = _model.GetComponent<BoxCollider>();

            BoxCollider bColCntParent = dragableCnt.gameObject.GetComponent<BoxCollider>();

            // The model's collider is fitted to its renderers with 0.5 and the Dragable parent's
            // collider with 0.75.
            bColCnt.FitWithRenderer(_model.gameObject, 0.5f);
            bColCntParent.FitWithRenderer(_model.gameObject, 0.75f);
        }

        /// <summary>
        /// Stores the flag first so later models start in the same state, then applies it to every
        /// labelled model.
        /// </summary>
        public void ToggleEquationsVisiblity(bool isVisible)
        {
            m_ShowEquation = isVisible;

            foreach (var item in m_DEqt.Keys)
            {
                item.ToggleEquationVisiblity(m_ShowEquation, true);
            }
        }

        /// <summary>
        /// The match is only recorded inside the loop and removed afterwards, because removing from
        /// a Dictionary while enumerating its Keys throws InvalidOperationException. Only m_DEqt is
        /// updated.
        /// </summary>
        private void OnModelDestroyed(GameObject gameObject)
        {
            ModelBase modelToDelete = null;
            foreach (ModelBase model in m_DEqt.Keys)
            {
                if (model.gameObject == gameObject)
                {
                    modelToDelete = model;
                }
            }
            if(modelToDelete != null)
            {
                m_DEqt.Remove(modelToDelete);
            }
        }

        /// <summary>
        /// Looks up the model for the answerable and fills its label: a label reading "... x 2"
        /// answered with 5 becomes "5 x 2". Replace swaps every "..." in the text.
        /// </summary>
        private void OnRight(IModelAnswerable _model, int _answer)
        {
            ModelBase mdl = m_DSlot[_model];
            if (m_DEqt.ContainsKey(mdl))
            {
                string eqt = m_DEqt[mdl].text;
                eqt = eqt.Replace("...", _answer.ToString());
                m_DEqt[mdl].text = eqt;
            }

            SoundMgr.PlaySoundOnCam("Sounds/victory");
            // For a SlotPointi, DestroyAll removes BoxColliders, passing the answer's object.
            if (_model as SlotPointi != null)
            {
                SlotPointi slt = (_model as SlotPointi);
                slt.gameObject.DestroyAll<BoxCollider>(slt.VlbAnswer.gameObject);
            }
        }

        private void OnWrong(IModelAnswerable _model, int _answer)
        {
            SoundMgr.PlaySoundOnCam("Sounds/puuu");
            // A wrong answer destroys the valuable that was dropped into a SlotPointi.
            if ((_model as SlotPointi) != null)
            {
                Destroy((_model as SlotPointi).VlbAnswer.gameObject);

            }
                
        }

        /// <summary>
        /// Returns the locked model whose LVbl contains the valuable, searching the vertical
        /// manager first. If several match, the last one in the list wins; null means no match.
        /// </summary>
        ModelBase GetMdl(ValuableBase _vlb)
        {
            ModelBase mdl = null;

            for (int i = 0; i < m_MdlMgr.m_LModelLocked.Count; i++)
            {
                if (m_MdlMgr.m_LModelLocked[i].LVbl.Contains(_vlb))
                {
                    mdl = m_MdlMgr.m_LModelLocked[i];
                }
            }

            if (mdl == null)
            {
                for (int i = 0; i < m_MdlMgrH.m_LModelLocked.Count; i++)
                {
                    if (m_MdlMgrH.m_LModelLocked[i].LVbl.Contains(_vlb))
                    {
                        mdl = m_MdlMgrH.m_LModelLocked[i];
                    }
                }
            }
            return mdl;
        }

        public override void ComputeConfig(NoomModel2SandboxConfig config)
        {
            base.ComputeConfig(config);

            bracketsPipes.SetActive(config.Brackets);

            // Equation config
            m_UseEquation = config.Equation;
            m_ToggleEquationsVisiblitlyButton.gameObject.SetActive(m_UseEquation);

            // -1 (the config default) leaves both pipes' MaxAtOnce as set in the scene.
            if (config.MaxValue != -1)
            {
                m_MPipe.MaxAtOnce =
                    m_MPipeH.MaxAtOnce = config.MaxValue;
            }

            // Vertical|Horizontal config

            m_MPipe.gameObject.SetActive(config.Vertical);
            m_GhostV.gameObject.SetActive(config.Vertical);

            m_MPipeH.gameObject.SetActive(config.Horizontal);
            m_GhostH.gameObject.SetActive(config.Horizontal);

            //camera dezoom

            float scrollHeight = Mathf.Clamp(config.MaxValue / 2f, 5f, 11f);
            Camera.main.orthographicSize = scrollHeight + 2;
            if (config.CamSize != -1)
            {
                Camera.main.orthographicSize = config.CamSize;
            }

            // Default pipe items

            if (m_ItemSelectorPipeH != null && m_ItemSelectorPipeH.gameObject.activeInHierarchy)
            {
                if (config.DrawingTool || this.settings.useDrawingTool)
                {
                    // Not using itemsSelector - default item
                    m_ItemSelectorPipeH.m_EvtItemSelected.AddListener(HandleHorizontalPipeDefaultItemSelected);

                    // Setup drawing tool window
                    m_BitmapDrawingToolWindowPipeH.Init(config.BitmapDrawingToolConfigFilename);

                    // Remove from game object tree
                    m_ItemSelectorPipeHOngletMgr.gameObject.SetActive(false);
                }
                else
                {
                    // Horizontal side item selector
                    m_ItemSelectorPipeHOngletMgr.Init();
                }

                // SetDefaultItem runs after the listener above is added, which may let it see the
                // default item.
                m_ItemSelectorPipeH.SetDefaultItem(config.ModelPipeH);
            }

            if (m_ItemSelectorPipeV != null)
            {
                if (config.DrawingTool)
                {
                    // Not using itemsSelector - default item
                    m_ItemSelectorPipeV.m_EvtItemSelected.AddListener(HandleVerticalPipeDefaultItemSelected);

                    // Setup drawing tool window
                    m_BitmapDrawingToolWindowPipeV.Init(config.BitmapDrawingToolConfigFilename);

                    // Remove from game object tree
                    m_ItemSelectorPipeVOngletMgr.gameObject.SetActive(false);
                }
                else
                {
                    // Vertical side item selector
                    m_ItemSelectorPipeVOngletMgr.Init();
                }

                m_ItemSelectorPipeV.SetDefaultItem(config.ModelPipeV);
            }

            // Main pipe item
            if (m_ItemSelector != null)
            {
                m_ItemSelector.SetDefaultItem(config.ModelPipeGhost);
                if (config.DrawingTool || this.settings.useDrawingTool)
                {
                    // Setup drawing tool window
                    m_BitmapDrawingToolWindowMainSelector.Init(config.BitmapDrawingToolConfigFilename);

                    // Remove from game object tree
                    m_ItemSelectorOngletMgr.gameObject.SetActive(false);
                }
                else
                {
                    m_ItemSelectorOngletMgr.Init();
                }
            }
        }

        /// <summary>
        /// Calls Init on the first selected item and then unsubscribes, so later selections are
        /// left alone.
        /// </summary>
        private void HandleVerticalPipeDefaultItemSelected(ItemBase item)
        {
            item.Init();
            m_ItemSelectorPipeV.m_EvtItemSelected.RemoveListener(HandleVerticalPipeDefaultItemSelected);
        }

        private void HandleHorizontalPipeDefaultItemSelected(ItemBase item)
        {
            item.Init();
            m_ItemSelectorPipeH.m_EvtItemSelected.RemoveListener(HandleHorizontalPipeDefaultItemSelected);
        }

        void OnDestroy()
        {
            if (trash != null)
            {
                trash.m_EvtDestroyGo.RemoveListener(OnModelDestroyed);
            }
        }

        /// <summary>
        /// Clears only the equation map; m_DSlot and the subscriptions stay as they are.
        /// </summary>
        public void Reset()
        {
            m_DEqt.Clear();
        }

        /// <summary>
        /// Bound through Zenject so that a scene or project installer can enable the drawing tool
        /// without editing configs.
        /// </summary>
        [Serializable]
        public class Settings
        {
            [SerializeField]
            public bool useDrawingTool;
        }
    }
}
