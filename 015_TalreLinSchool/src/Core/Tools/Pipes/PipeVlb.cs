/*
 * Produces valuables from clicks or typed input, and can be set up from or saved to a
 * PipeVlbConfig. Clicks build up m_Count, or use a fixed m_ForceValue, within the limits of
 * maxValue and maxAtOnce, and UpdateRep shows the pending amount as a representation prefab packed
 * inside m_BxC. Ejection goes through the base Compute_LL; CreateT builds either a plain output
 * prefab or a container around it, optionally eatable and explodable. Created valuables are
 * tracked in m_LVlb, and re-tracked when they transform, so Count can measure what this pipe has
 * already made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes
{
    public class PipeVlb 
    	: PipeBase<ValuableBase>
    	, IConfigurable
    {
        [Inject]
    	private ControlPanelInputPipeController pipeController;

        [Inject]
        private ValueableBk valuableBk;


        [FormerlySerializedAs("m_UseContainer")] [SerializeField]
        private bool useContainer = true;
        
        [FormerlySerializedAs("m_AddEatable")] [SerializeField]
        private bool addEatable = true;

        /// <summary>
        /// -1 means no limit; the checks below only apply it when maxValue &gt;= 0.
        /// </summary>
        [FormerlySerializedAs("m_MaxValue")] [SerializeField]
        private int maxValue = -1;

        /// <summary>
        /// -1 means no limit on how much one burst of clicks can pile up.
        /// </summary>
        [FormerlySerializedAs("m_MaxAtOnce")] [SerializeField]
        private int maxAtOnce = -1;
        
        /// <summary>
        /// When true, Count sums the values of this pipe's own valuables; when false it uses
        /// ValuableMgr's count.
        /// </summary>
        [SerializeField]
        private bool maxIsLocale = true;

        [SerializeField]
        private ValuableContainer m_VlbCtn;
        
        [SerializeField]
        private BoxCollider m_BxC;
        
        public Action onConfigurated;
        
        public bool UseContainer
        {
            get { return useContainer; }
            set { useContainer = value; }
        }

        [FormerlySerializedAs("m_ForceMultipleCreationWithInputTools")] [SerializeField]
        private bool forceMultipleCreation;

        [FormerlySerializedAs("m_CanDecomposeTenth")] [SerializeField]
        private bool canDecomposeTenth = false;
        
        public bool ForceMultipleCreation
        {
            get { return forceMultipleCreation; }
            set { forceMultipleCreation = value; }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public int MaxAtOnce
        {
            get { return maxAtOnce; }
            set { maxAtOnce = value; }
        }

        public bool CanDecomposeTenth
        {
            get { return this.canDecomposeTenth; }
            set { this.canDecomposeTenth = value; }
        }

        /// <summary>
        /// Valuables created by this pipe, pruned by Clean before each count.
        /// </summary>
        List<ValuableBase> m_LVlb = new List<ValuableBase>();

        public ValuableContainer VlbCtn
        {
            get { return m_VlbCtn; }
            set { m_VlbCtn = value; }
        }

        public ValuableMgr ValuableMgr { get; set; }

        public bool AllowExplode { get; set; }

        public BoxCollider BornBox { get; set; }

        public GameObject m_RepPrefab;

        public GameObject m_OutPutPrefab;

        /// <summary>
        /// Instance of m_RepPrefab that shows the pending amount; created on demand and destroyed
        /// when the amount reaches zero or after an unforced ejection.
        /// </summary>
        ValuableBase valuableBase;

        protected override void Init()
        {
            base.Init();
            this.pipeController.Register(this);

            // A fixed value is shown as soon as the pipe starts; otherwise nothing is pending yet.
            if (m_ForceValue != 0)
            {
                UpdateRep();
            }
        }

        private void OnDestroy()
        {
            this.pipeController.UnRegister(this);
        }

        public override void SetForceValue(float _value)
        {
            base.SetForceValue(_value);

            UpdateRep();
        }

        protected override void OnClick()
        {
			OnClickAction();                
        }

        int Count()
        {
            int iResult = 0;

            m_LVlb.Clean();

            if( !maxIsLocale )
            {
                iResult = ValuableMgr.Count();
            }
            else
            {
                iResult += m_LVlb.Sum((t) =>
                {
                    return t.IntValue;
                });
            }

            return iResult;
        }

        void UpdateRep()
        {
            // A forced value wins over the accumulated count; with a force of 5, 5 is shown
            // whatever m_Count holds.
            float iCount = m_ForceValue != 0 ? m_ForceValue : m_Count;

            if (iCount > 0)
            {
                if (valuableBase == null)
                {
                    var go = instantiator.InstantiatePrefab(m_RepPrefab);
                    go.transform.parent = m_BxC.transform;
                    valuableBase = go.GetComponent<ValuableBase>();
                }

                valuableBase.SetValue(iCount, 1000);

                // The representation's children are packed into the box collider, at the pipe's z
                // plus 0.5.
                new Packer(m_BxC)
                {
                    m_ZPos = transform.position.z + 0.5f
                }.Pack(valuableBase.LChild);
            }
            else if (valuableBase != null)
            {
                GameObject.Destroy(valuableBase.gameObject);
            }
        }

        protected override void Compute_LL(Vector3 _DecalEject)
        {
            base.Compute_LL(_DecalEject);

            // With no forced value the representation is removed after ejection; a forced one
            // stays visible for the next use.
            if(m_ForceValue == 0)
            {
                if(valuableBase != null)
                    GameObject.Destroy(valuableBase.gameObject);
            }
        }



        public override ValuableBase CreateT(float _count)
        {
            ValuableBase vb = null;

            // A container is used when configured, or when an amount above one may explode; the
            // explode group goes on the container's inner valuable and points back to this pipe.
            if (useContainer || (AllowExplode && _count > 1))
            {
                var container = instantiator.InstantiatePrefabForComponent<ValuableContainer>(m_VlbCtn);

                container.SetToCreatePrefab(m_OutPutPrefab);

                vb = container;
                vb.SetValue(_count, 1000f);

                if(AllowExplode && _count > 1)
                {
                    var explodeGroup = instantiator.InstantiateComponent<ValuableExplodeGroup>(container.Vlb.gameObject);
                    explodeGroup.CreatorPipe = this;
                }
            }
            else
            {
                vb = instantiator.InstantiatePrefab(m_OutPutPrefab).GetComponent<ValuableBase>();
                vb.SetValue(_count, 1000f);
            }

            if (addEatable)
                instantiator.InstantiateComponent<NumsEateable>(vb.gameObject);
           
            // BornBox, when set, is handed to the Dragable that GetComponentRecu finds on the
            // created object.
            if(BornBox != null)
            {
                var drag = vb.gameObject.GetComponentRecu<Dragable>();
                if(drag != null) 
                    drag.m_BornBox = BornBox;
            }

            RegisterVlb(vb);

            return vb;
        }

        public override void CreateNumsByInput(int val)
        {
            // Typed input is split into packs of ForceValue only when forceMultipleCreation is on.
            if (forceMultipleCreation)
            {
                this.CreateMultipleNumFromKeyBoard(val);
                return;
            }
            
            this.CreateNumFromKeyBoard(val);
        }
        
        public override void CreateNumByClick()
        {
            // At or past the cap a click does nothing at all.
            if ( maxValue >= 0 && Count() >= maxValue)
                return;

            m_IsTouching = true;

            // Room left under the cap; with maxValue 10 and 7 already made it is 3. With maxValue
            // -1 it is negative, but it is only read under maxValue >= 0 checks.
            int iCntCanAdd = maxValue - Count();

            if ( m_ForceValue != 0 )
            {
                m_Count = m_ForceValue;

                m_TimeStamp = -m_TouchTimer;
                
                // A forced pack that would overshoot the cap is cancelled outright: a force of 5
                // with room for 3 gives a count of 0 and ends the touch.
                if ( maxValue >= 0 && m_ForceValue > iCntCanAdd )
                {
                    m_Count = 0;
                    m_IsTouching = false;
                }
            }
            else
            {
                m_TimeStamp = Time.time;

                // Each click adds m_Increment, then clamps to maxAtOnce and to the room left;
                // increment 2, count 4, maxAtOnce 5 and room 3 give min(6, 5) = 5, then 3.
                m_Count += m_Increment;

                if( maxAtOnce >= 0 )
                    m_Count = Mathf.Min( m_Count, maxAtOnce );
                
				if( maxValue >= 0 )
				{
	                m_Count = Mathf.Min( m_Count, iCntCanAdd );
					
					// When the clamp leaves nothing, the touch is dropped.
					if( m_Count == 0 )
						m_IsTouching = false;
				}
            }

            if ( m_ForceValue == 0 )
                UpdateRep();
        }
        
        private void CreateNumFromKeyBoard(int _count)
        {
            if (_count <= 0)
            {
                return;
            }
            
            // Up to 10, or when decomposition is off, the whole amount leaves in one ejection.
            if (_count <= 10
                || !this.canDecomposeTenth)
            {
                this.m_Count = _count;
                this.Compute_LL(Vector3.zero);
                return;
            }
            
            // Larger amounts go out as tens and then the rest: 23 gives two tens offset one and
            // two units to the left, then a 3 at the anchor.
            var nbTenth = _count / 10;
            var rest = _count % 10;

            for (var iTenth = 0; iTenth < nbTenth; iTenth++)
            {
                this.m_Count = 10;
                this.Compute_LL(new Vector3(-1f * (iTenth+1), 0f, 0f));
            }
            
            if (rest > 0)
            {
                this.m_Count = rest;
                Compute_LL(Vector3.zero);
            }
        }


        private void CreateMultipleNumFromKeyBoard(int _count)
        {
            if (_count <= 0)
            {
                return;
            }

            // Without a positive forced value there is no pack size, so the single path is used
            // instead.
            if (this.ForceValue <= 0f)
            {
                this.CreateNumFromKeyBoard(_count);
                return;
            }

           
            // _count is split into packs of ForceValue plus a remainder; 7 with ForceValue 3 gives
            // 3, 3 and 1. Pack i is scattered within a radius of sqrt(i) times 1.25, so later
            // packs spread wider, and the first lands on the anchor.
            var nbPack = (int) (_count / this.ForceValue);
            var rest = _count % this.ForceValue;

            for (var iPack = 0; iPack < nbPack; iPack++)
            {
                this.m_Count = this.ForceValue;
                this.Compute_LL(UnityEngine.Random.insideUnitCircle * Mathf.Sqrt(iPack) * 1.25f);
            }

            if (rest > 0f)
            {
                this.m_Count = rest;
                Compute_LL(UnityEngine.Random.insideUnitCircle * 1.25f);
            }
        }
        
        public void RegisterVlb(ValuableBase _vlb)
        {
            if( m_LVlb.Contains(_vlb) == false )
            {
                m_LVlb.Add( _vlb );
                // Subscribing to m_OnTransform registers the valuable passed when this one
                // transforms, keeping the list current; the Contains check prevents duplicate
                // entries.
                _vlb.m_OnTransform += RegisterVlb;
            }
        }

        #region IConfigurable implementation
        public bool CanConfig(IConfig _conf) => _conf is PipeVlbConfig;

        public void Configure(IConfig _config)
        {
            // Assumes a PipeVlbConfig, as tested by CanConfig; any other config type makes conf
            // null here.
            var conf = _config as PipeVlbConfig;

            this.maxValue = conf.MaxValue;
            this.addEatable = conf.AddEatbale;
            this.useContainer = conf.UseContainer;
            this.AllowExplode = conf.AllowExplode;
            this.m_Increment = conf.Increment;
            this.m_ForceValue = conf.ForceValue;
            this.maxIsLocale = conf.MaxIsLocale;
            this.forceMultipleCreation = conf.ForceMultipleCreationWithInputTools;
                 
            // Prefabs are resolved by name through valuableBk; GetConfig stores the names with
            // "Vlb_" removed, the form looked up here.
            this.m_RepPrefab = valuableBk.GetElement(conf.Rep).gameObject;
            this.m_OutPutPrefab = valuableBk.GetElement(conf.OutPut).gameObject;

            this.maxAtOnce = conf.MaxAtOnce;
            
            if (this.m_VlbCtn != null)
            {
                this.m_VlbCtn.Configure(conf.CtnConf);
            }
            
            // onConfigurated fires before the view representation is applied.
            this.onConfigurated?.Invoke();

            // An empty PipeViewRepresentation leaves the pipe's current look unchanged.
            if (!String.IsNullOrEmpty(conf.PipeViewRepresentation))
            {
                var pancPipe = this.gameObject.GetComponentRecu<PancPipe>();
                var rep = conf.PipeViewRepresentation.Replace("Vlb_", "");

                var representation = this.valuableBk.GetVlb(rep);

                if (representation != null && pancPipe != null)
                {
                    pancPipe.ForceRepresentation(representation);
                }
            }
        }

        public IConfig GetConfig()
        {
            var conf = new PipeVlbConfig();

            conf.Name = this.gameObject.name;
            conf.MaxValue = this.maxValue;
            conf.AddEatbale = this.addEatable;
            conf.UseContainer = this.useContainer;
            conf.AllowExplode = this.AllowExplode;
            conf.Increment = this.m_Increment;
            conf.ForceValue = this.m_ForceValue;
            conf.Rep = this.m_RepPrefab.name.Replace("Vlb_", "");
            conf.OutPut = this.m_OutPutPrefab.name.Replace("Vlb_", "");
            conf.MaxIsLocale = this.maxIsLocale;
            conf.MaxAtOnce = this.maxAtOnce;
            conf.ForceMultipleCreationWithInputTools = this.forceMultipleCreation;

            if (this.m_VlbCtn != null)
            {
                conf.CtnConf = this.m_VlbCtn.GetConfig() as VlbCtnConfig;
            }

            // Only a forced representation is saved; otherwise the default empty string stays in
            // the config.
            var pancPipe = this.gameObject.GetComponentRecu<PancPipe>();

            if (pancPipe != null && pancPipe.ForcedVlb != null)
            {
                conf.PipeViewRepresentation = pancPipe.ForcedVlb.name.Replace("Vlb_", "");
            }

            return conf;
        }

        public override void Cancel()
        {
            base.Cancel();

            // After a cancel, the representation is rebuilt only when there is no positive forced
            // value.
            if (this.m_ForceValue <= 0f)
            {
                this.UpdateRep();
            }
        }
        #endregion
    }
}
