/*
 * Wraps a single child valuable and keeps its layout and collider in step with it. The child is
 * either handed to SetValuable or created lazily from the m_ToCreate prefab the first time
 * SetValue, SetEquation or SetDecompositionAnimationValue runs without one. Each of those calls
 * forwards the value to the child, copies the child's value back into m_Value, then optionally
 * repacks the child's LChild objects into m_BxCld and refits that collider. The layout flags can
 * be read and written as a VlbCtnConfig through the IConfigurable methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableContainer : ValuableBase, IConfigurable
    {
        public bool m_AllowReduce = true;
        public bool m_AllowFill = true;
        public bool m_Recenter = true;
        public bool m_FitScale = true;
        /// <summary>
        /// The settings from m_AllowReduce through m_Zpos and m_SclCol are copied into a new Packer
        /// on every Pack call, so a change takes effect at the next pack.
        /// </summary>
        public int m_IterationNbr = 10;
        public float m_Zpos = -3;
        public float m_SclCol = 1;
        public bool m_DeleteCollider = true;
        public bool m_RePack = true;
        /// <summary>
        /// Prefab used to create the child when none is set; it also drives ToCreatePrefabName,
        /// which GetName splits to build an identifier.
        /// </summary>
        [SerializeField]
        private GameObject m_ToCreate;
        protected ValuableBase m_Vlb;
        /// <summary>
        /// Box collider given to every Packer and refitted by FitCollider when m_FitWithRenderer is
        /// set.
        /// </summary>
        public BoxCollider m_BxCld;
        public bool m_FitWithRenderer;
        /// <summary>
        /// Optional parent for the child; GetRoot falls back to this object when it is null.
        /// </summary>
        public GameObject m_Root;
        public string ToCreatePrefabName
        {
            get
            {
                if (m_ToCreate != null)
                {
                    return m_ToCreate.name;
                }
                // Returns an empty string when no prefab is assigned, so callers that split the
                // name get a single empty part.
                return "";
            }
        }
        public ValuableBase Vlb
        {
            get
            {
                return m_Vlb;
            }
        }
        public override int DecimalPrecision
        {
            get
            {
                return decimalPrecision;
            }
            // Pushes the precision down to the current child; SetValuable applies it again to each
            // new child, so the child always follows the container's precision.
            set
            {
                decimalPrecision = value;
                if (m_Vlb != null)
                {
                    m_Vlb.DecimalPrecision = decimalPrecision;
                }
            }
        }

        public void SetToCreatePrefab(GameObject prefab)
        {
            m_ToCreate = prefab;
        }
        
		public override void SetValue(float _value, float _valueMax = 1000)
		{
			// Compared before m_Value is overwritten; the callbacks below fire only when this
			// differs, even if no child exists to receive the value.
			bool valueChanged = _value != m_Value;
            // Lazy creation: the first call with no child instantiates the prefab and adopts it
            // through SetValuable.
            if (m_Vlb == null && m_ToCreate != null)
            {
                GameObject m_Go = instantiator.InstantiatePrefab(m_ToCreate);
                SetValuable(m_Go.GetComponent<ValuableBase>());
            }
            if (m_Vlb != null)
            {
                // m_Value is assigned directly from _value here, whereas SetEquation reads it back
                // from the child.
                m_Value = _value;
                m_Vlb.SetValue(_value, _valueMax);

                // Packing runs before the collider fit, so FitCollider sees the final positions.
                if (m_RePack)
                {
                    Pack();
                }

                if (m_FitWithRenderer)
                {
                    FitCollider();
                }
            }

            if (valueChanged && m_OnValueChange != null)
            {
                m_OnValueChange(IntValue);
            }
            if (valueChanged && m_OnValueChangeVlb != null)
            {
                m_OnValueChangeVlb(this);
            }
        }
		
        public override void SetEquation(string _eqt, float _maxValue)
        {
            // Same lazy creation as SetValue, so an equation can be the first call on a container.
            if (m_Vlb == null && m_ToCreate != null)
            {
                GameObject m_Go = instantiator.InstantiatePrefab(m_ToCreate);
                SetValuable(m_Go.GetComponent<ValuableBase>());
            }
            base.SetEquation(_eqt, _maxValue);
            if (m_Vlb != null)
            {
                m_Vlb.SetEquation(_eqt, _maxValue);
                // The child's computed value becomes the container's value; this method raises no
                // change callbacks.
                m_Value = m_Vlb.Value;

                if (m_RePack)
                {
                    Pack();
                }

                if (m_FitWithRenderer)
                {
                    FitCollider();
                }
            }
        }

        public void SetValuable(ValuableBase _vlb)
        {
            // The old child's object is destroyed, and GetRoot is cleared as well, before the new
            // child is attached.
            if (m_Vlb != null)
            {
                Destroy(m_Vlb.gameObject);
            }

            GetRoot().ClearAllChild();

            // The child is placed at the root's origin so Pack starts from a known position.
            _vlb.transform.parent = GetRoot().transform;
            _vlb.transform.localPosition = Vector3.zero;
            m_Vlb = _vlb;
            m_Vlb.DecimalPrecision = decimalPrecision;

            if (m_FitWithRenderer)
            {
                // Replaces any existing render-changed handler on the child so it refits this
                // container's collider.
                m_Vlb.m_OnRenderChanged = FitCollider;
            }
            if (m_DeleteCollider)
            {
                m_Vlb.gameObject.DestroyAll<BoxCollider>();
            }

            m_Value = m_Vlb.Value;

            // A zero-valued child is attached without packing or fitting.
            if (m_Value != 0)
            {
                if (m_RePack)
                {
                    Pack();
                }

                if (m_FitWithRenderer)
                {
                    FitCollider();
                }
            }
        }

        /// <summary>
        /// Does nothing when m_RePack is false, even when called directly; it expects m_Vlb to be
        /// set because it reads its LChild.
        /// </summary>
        public virtual void Pack()
        {
            if (m_RePack)
            {
                Packer packer = new Packer(m_BxCld);

                packer.m_AllowFill = m_AllowFill;
                packer.m_AllowReduce = m_AllowReduce;
                packer.m_Recenter = m_Recenter;
                packer.m_FitScale = m_FitScale;
                packer.m_IterationNbr = m_IterationNbr;
                packer.m_SclCol = m_SclCol;
                packer.m_ZPos = m_Zpos;

                packer.Pack(m_Vlb.LChild);
            }
        }
        
        private void FitCollider()
        {
            m_BxCld.FitWithRenderer();
        }
        
        /// <summary>
        /// Returns the child's unit, or an empty string when there is no child.
        /// </summary>
        public override string GetUnit()
        {
            string unit = "";

            if (m_Vlb != null)
            {
                unit = m_Vlb.GetUnit();
            }

            return unit;
        }
        
		/// <summary>
		/// Returns a new list, so callers can change it without touching the child's tags.
		/// </summary>
		public override List<string> GetLTags()
		{
			List<string> lTags = new List<string> ();
			
			if (m_Vlb != null) {
				lTags.AddRange (m_Vlb.GetLTags());
			}

			return lTags;
		}

        private GameObject GetRoot()
        {
            GameObject root = m_Root;

            if (root == null)
            {
                root = gameObject;
            }

            return root;
        }
        
		public bool CanConfig(IConfig _conf)
		{
			return _conf is VlbCtnConfig;
		}

		/// <summary>
		/// Uses an as-cast, so CanConfig should be checked first; Name is not copied.
		/// </summary>
		public void Configure (IConfig _config)
		{
			VlbCtnConfig conf = _config as VlbCtnConfig;

			m_AllowReduce = conf.AllowReduce;
			m_AllowFill = conf.AllowFill;
			m_Recenter = conf.Recenter;
			m_FitScale = conf.FitScale;
			m_IterationNbr = conf.IterationNbr;
			m_Zpos = conf.Zpos;
			m_SclCol = conf.SclCol;
			m_DeleteCollider = conf.DeleteCollider;
			m_FitWithRenderer = conf.FitWithRenderer;
			m_RePack = conf.RePack;
		}

		/// <summary>
		/// Builds a fresh snapshot of the current settings; Name is left unset.
		/// </summary>
		public IConfig GetConfig ()
		{
			return new VlbCtnConfig ()
			{
				AllowReduce = m_AllowReduce,
				AllowFill = m_AllowFill,
				Recenter = m_Recenter,
				FitScale = m_FitScale,
				IterationNbr = m_IterationNbr,
				Zpos = m_Zpos,
				SclCol = m_SclCol,
				DeleteCollider = m_DeleteCollider,
				FitWithRenderer = m_FitWithRenderer,
				RePack = m_RePack
			};
		}

        public override void SetDecompositionAnimationValue(int _from, int _current)
        {
            // Compares against _current, the value being animated to, before m_Value is replaced.
            bool valueChanged = _current != m_Value;

            if (m_Vlb == null && m_ToCreate != null)
            {
                GameObject m_Go = instantiator.InstantiatePrefab(m_ToCreate);
                SetValuable(m_Go.GetComponent<ValuableBase>());
            }

            if (m_Vlb != null)
            {
                m_Value = _current;
                m_Vlb.SetDecompositionAnimationValue(_from, _current);

                if (m_RePack)
                {
                    Pack();
                }

                if (m_FitWithRenderer)
                {
                    FitCollider();
                }
            }

            if (valueChanged && m_OnValueChange != null)
            {
                m_OnValueChange(IntValue);
            }
            if (valueChanged && m_OnValueChangeVlb != null)
            {
                m_OnValueChangeVlb(this);
            }
        }
	}

	/// <summary>
	/// Plain settings holder for ValuableContainer; its constructor defaults match the container's
	/// field initializers, including FitWithRenderer off.
	/// </summary>
	public class VlbCtnConfig : IConfig
	{
		public string Name {get; set;}
		public bool AllowReduce {get; set;}
		public bool AllowFill {get; set;}
		public bool Recenter {get; set;}
		public bool FitScale {get; set;}
		public int IterationNbr {get; set;}
		public float Zpos {get; set;}
		public float SclCol {get; set;}
		public bool DeleteCollider {get; set;}
		public bool FitWithRenderer {get; set;}
		public bool RePack {get; set;}

		public VlbCtnConfig()
		{
			AllowReduce = true;
			AllowFill = true;
			Recenter = true;
			FitScale = true;
			IterationNbr = 10;
			Zpos = -3;
			SclCol = 1;
			DeleteCollider = true;
			FitWithRenderer = false;
			RePack = true;
		}
	}
}
