/*
 * Runs a model sandbox. Each model announced by the model manager can get a text label with its
 * equation and is locked into an IModelAnswerable slot. The slot is mapped back to its model so
 * that answer callbacks can find it. Right answers write the value into the label and play a
 * victory sound, while wrong answers play a failure sound and destroy the dropped valuable.
 * ComputeConfig sets the label flag, the pipe limit, the camera size and the tool anchors. It must
 * run before models appear for the label flag to take effect.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.NoomModel_Sandbox.Scripts;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.NoomModel_Sandbox.Scripts
{
    public class NoomModelSandboxConfig : ActivitySandboxConfig
    {
        /// <summary>
        /// A value of -1 is passed as it stands to SetMaxAtOnceValue and yields the smallest camera
        /// size.
        /// </summary>
        public int MaxValue
        {
            get;
            set;
        }
        
        /// <summary>
        /// Shows or hides the addition and subtraction anchors; the trash anchor stays visible
        /// either way.
        /// </summary>
        public bool Tools
        {
            get;
            set;
        }
        
        /// <summary>
        /// Any value other than -1 overrides the size computed from MaxValue.
        /// </summary>
        public float CamSize
        {
            get;
            set;
        }

        public bool DisplayEqt
        {
            get;
            set;
        }
        
        public NoomModelSandboxConfig()
        {
            MaxValue = -1;
            Tools = true;
            CamSize = -1;
            DisplayEqt = true;
        }
    }
    
    public class ModelSbx : ActivitySandboxController<NoomModelSandboxConfig>
    {
        [SerializeField]
        MultiPipeBase m_MPipe;
        [SerializeField]
        ModelMgrBase m_MdlMgr;
        
		[SerializeField]
		TextMesh m_EqtDsl;
        [SerializeField]
        GUIAnchor m_AdditAnchor;
        [SerializeField]
        GUIAnchor m_SoustAnchor;
        [SerializeField]
        GUIAnchor m_TrashAnchor;
        
        /// <summary>
        /// Maps each model to its equation label so OnRight can patch the label text.
        /// </summary>
        Dictionary<ModelBase, TextMesh> m_DEqt = new Dictionary<ModelBase, TextMesh>();
        /// <summary>
        /// Maps the answer slot returned by LockModel back to its model.
        /// </summary>
        Dictionary<IModelAnswerable, ModelBase> m_DSlot = new Dictionary<IModelAnswerable, ModelBase>();
		
		bool m_DisplayEqt = true;

        protected override void StartInternal()
        {
            base.StartInternal();
            
            m_MdlMgr.m_OnNewModel += AddEqtDsp;
        }

		void AddEqtDsp(ModelBase _model)
		{
			if (m_DisplayEqt)
			{
				string eqtStr = _model.ToString();
				TextMesh eqtDsl = instantiator.InstantiatePrefabForComponent<TextMesh>(m_EqtDsl);
				eqtDsl.text = eqtStr.ToString();
				eqtDsl.transform.parent = _model.transform;
				eqtDsl.transform.position = _model.GetMdlPos() + new Vector3(0, -.15f, 0);

				// OnRight reads m_DEqt for the model to fill in the answer in its label.
				m_DEqt.Add(_model, eqtDsl);
			}

            // Dictionary.Add throws if the same slot is locked twice.
            var IMA = m_MdlMgr.LockModel(_model);
            m_DSlot.Add(IMA, _model);
			
			var VlbSpt = _model.gameObject.GetComponentRecu<ValuableSpot>();
			var NAvd = _model.gameObject.GetComponentRecu<NumsAvoidance>();

			if (VlbSpt != null && NAvd != null)
			{
				// While a valuable sits in the spot, number avoidance is turned off; leaving the
				// spot or computing turns it back on.
				VlbSpt.m_OnEnter += Vlb => NAvd.enabled = false;
				VlbSpt.m_OnExit += Vlb => NAvd.enabled = true;
				VlbSpt.m_OnCompute += Vlb => NAvd.enabled = true;
			}

			// Combine appends the handler and keeps any existing subscribers, the same as +=.
			IMA.OnRightAnswer = (System.Action<IModelAnswerable, int>)System.Delegate.Combine(IMA.OnRightAnswer, new System.Action<IModelAnswerable, int>(OnRight));
			IMA.OnWrongAnswer = (System.Action<IModelAnswerable, int>)System.Delegate.Combine(IMA.OnWrongAnswer, new System.Action<IModelAnswerable, int>(OnWrong));

            BoxCollider bxCldGp = _model.GetComponent<BoxCollider>();
            // The model must contain a Dragable with a BoxCollider, or this line throws.
            BoxCollider bxCldChld = _model.gameObject.GetComponentRecu<Dragable>().gameObject.GetComponent<BoxCollider>();

            bxCldGp.FitWithRenderer(_model.gameObject, 0.5f);
            bxCldChld.FitWithRenderer(_model.gameObject, 0.75f);
		}

        void OnRight(IModelAnswerable _model, int _answer)
		{
            // The indexer throws KeyNotFoundException for a slot that AddEqtDsp did not register.
            ModelBase mdl = m_DSlot[_model];
            TextMesh eqtDsl;
            if (m_DEqt.TryGetValue(mdl, out eqtDsl))
            {
                string eqtStr = eqtDsl.text;
                // Both placeholders are replaced; a label "3 + ? = 5" with answer 2 becomes "3 + 2
                // = 5". Models without a label are skipped.
                eqtStr = eqtStr.Replace("?", _answer.ToString());
                eqtStr = eqtStr.Replace("...", _answer.ToString());
                eqtDsl.text = eqtStr;
            }

            SoundMgr.PlaySoundOnCam("Sounds/victory", 1.0f, false);
            if(_model is SlotPointi)
            {
                SlotPointi spt = _model as SlotPointi;
                spt.gameObject.DestroyAll<BoxCollider>(spt.VlbAnswer.gameObject);
            }
		}
        /// <summary>
        /// For a slot, the wrongly placed valuable is destroyed so it leaves the scene.
        /// </summary>
        void OnWrong(IModelAnswerable _model, int _answer)
        {
            SoundMgr.PlaySoundOnCam("Sounds/puuu", 1.0f, false);

            if (_model is SlotPointi)
            {
                SlotPointi spt = _model as SlotPointi;
                Destroy(spt.VlbAnswer.gameObject);
            }
        }
        /// <summary>
        /// Linear scan that returns the last locked model whose valuables include _vlb, or null if
        /// none do.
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

            return mdl;
        }

        public override void ComputeConfig(NoomModelSandboxConfig config)
        {
            base.ComputeConfig(config);
            
            this.m_DisplayEqt = config.DisplayEqt;
            this.m_MPipe.SetMaxAtOnceValue(config.MaxValue);

            // Example: MaxValue 16 gives 8, so the camera size is 10; the default -1 gives -0.5,
            // clamped to 5, so the size is 7.
            float ScrollHeight = Mathf.Clamp(config.MaxValue / 2.0f, 5, 11);
            Camera.main.orthographicSize = ScrollHeight + 2;
            
            if (config.CamSize != -1)
            {
                Camera.main.orthographicSize = config.CamSize;
            }
            
            // The anchors are refreshed only after the final orthographic size is set.
            this.m_AdditAnchor.RefreshPos();
            this.m_SoustAnchor.RefreshPos();
            this.m_TrashAnchor.RefreshPos();
            m_AdditAnchor.gameObject.SetActive(config.Tools);
            m_SoustAnchor.gameObject.SetActive(config.Tools);
        }

        /// <summary>
        /// Only the label map is cleared; m_DSlot keeps its entries.
        /// </summary>
        public void Reset()
        {
            this.m_DEqt.Clear();
        }
    }
}
