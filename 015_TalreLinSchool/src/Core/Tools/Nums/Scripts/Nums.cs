/*
 * Builds a number rod as a stack of cube segments under m_Root. A value is broken into 10 blocks
 * plus a remainder, each segment gets its own textured material, and the segments are laid end to
 * end along y or x. The box collider is then sized to the stack length, and plus signs are hung on
 * the joints. With m_XRay set, each segment also gets an overlay of unit cubes and marks at 5 and
 * 10. SetValue, Restore and SetTextureInNums rebuild through Compute_LL, which starts with Clear,
 * and the two Split methods replace this object with new Nums pieces.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class Nums : ValuableBase
	{
		[SerializeField] protected GameObject m_Root;
		[SerializeField] protected bool m_IsVertival = true;
		[SerializeField] protected Material m_NumMat;
		[SerializeField] protected List<Texture2D> m_LTex = new List<Texture2D>();
		[SerializeField] protected List<Texture2D> m_LTexXray = new List<Texture2D>();
		/// <summary>
		/// Segment objects in stacking order, first at the base; m_LSubValue holds the value of
		/// each at the same index.
		/// </summary>
		protected List<GameObject> m_LGO = new List<GameObject>();
		public List<int> m_LSubValue = new List<int>();

		public System.Collections.Generic.List<int> LSubValue
		{
			get
			{
				return m_LSubValue;
			}
		}

		public override void SetValue(float _value, float _valueMax = 1000f)
        {
            // The comparison runs before assignment, so the callbacks fire only on a real change,
            // while segments, collider and name are rebuilt on every call, even for an equal
            // value.
            bool changed = _value != m_Value;
            m_Value = _value; 
            Compute_LL();
            base.gameObject.name = "Num_" + m_Value;

            if (changed)
            {
                if (m_OnValueChange != null)
                {
                    m_OnValueChange(IntValue);
                }
                if (m_OnValueChangeVlb != null)
                {
                    m_OnValueChangeVlb(this);
                }
            }
        }

		[SerializeField] protected TextMesh m_TextMLabel;
		[SerializeField] protected Texture2D m_TexInNums;
		[SerializeField] protected string m_SzInNums;
		[SerializeField] protected float m_TextLabelOffset = 0.15f;

		[SerializeField] protected Texture2D m_XRayMark1;
		[SerializeField] protected Texture2D m_XRayMark2;
		[SerializeField] protected Texture2D m_XRayMark3;

        [SerializeField] private GameObject m_PlusPrefab;

		public bool IsVertical
        {
            get
            {
                return m_IsVertival;
            }
        }
        
        public bool Slicable
        {
            get
            {
                return m_Slicable;
            }
        }

        protected virtual void ComputePlus()
        {
            // One plus is made per joint, so n segments give n - 1 signs; with no prefab or fewer
            // than two segments nothing is added.
            if (m_PlusPrefab != null && m_LGO.Count > 1)
            {
                for (int i = 0; i < m_LGO.Count - 1; i++)
                {
                    var plus = instantiator.InstantiatePrefab(m_PlusPrefab);
                    // Each sign is a child of the upper segment of its joint and sits at that
                    // segment's local -0.5 end, slightly toward -z.
                    plus.transform.parent = m_LGO[i+1].transform;
                    
                    
                    if (m_IsVertival)
                    {
                        plus.transform.localPosition = new Vector3(0, -0.5f, -0.01f);
                    }
                    else
                    {
                        plus.transform.localPosition = new Vector3(-0.5f, 0 , -0.01f);
                    }
                    
                    // Signs are kept so ShowSign can toggle them; new ones start hidden when the
                    // last ShowSign call turned signs off.
                    m_LSign.Add(plus);
                    if (!m_ShowSign)
                    {
                        plus.SetActive(false);
                    }
                }
            }
            
        }
        
		/// <summary>
		/// Walks a running length: each segment is centred half its scale past the previous end.
		/// With scales 2 and 1 on y the positions are 1 and 2.5, and 3 is returned.
		/// </summary>
		protected virtual float ComputePos()
		{
			float size = 0;
			for (int i = 0; i < m_LGO.Count; i++)
			{
				if (m_IsVertival)
				{
					size += m_LGO[i].transform.localScale.y * 0.5f;
					m_LGO[i].transform.localPosition = new Vector3(0, size, 0);
					size += m_LGO[i].transform.localScale.y * 0.5f;
				}
				else
				{
					size += m_LGO[i].transform.localScale.x * 0.5f;
					m_LGO[i].transform.localPosition = new Vector3(size, 0, 0);
					size += m_LGO[i].transform.localScale.x * 0.5f;
				}

			}
			return size;
		}

		[SerializeField] protected bool m_XRay;

        public BoxCollider m_BxCol; 
        public Touchable m_Tch;
		/// <summary>
		/// Added to the computed collider size; the default widens the box by 1 and lengthens it by
		/// 1.
		/// </summary>
		public Vector3 m_ColSizeMarge = new Vector3(1,1,0);
		protected void ComputeCol(float _size)
		{
			ComputeCollide_LL(m_BxCol, _size);
		}

		public virtual void ComputeCollide_LL(BoxCollider _col, float _size)
		{
			if (_col == null) { return; }
			// Length is the stack length minus 0.2 plus the margin, so with the default margin a
			// length of 13 gives size (1.8, 13.8, 1) and Clear's 0 gives (1.8, 0.8, 1). The centre
			// sits at half of Value along the axis.
			if (m_IsVertival)
			{
				var size = new Vector3(0.8f, _size - 0.2f, 1);
				size += m_ColSizeMarge;
				_col.size = size;
				_col.center = new Vector3(0, Value * 0.5f, 0.5f);
			}
			else
			{
				var size = new Vector3(_size - 0.2f, 0.8f, 1);
				size += m_ColSizeMarge;
				
				_col.size = size;
				_col.center = new Vector3(Value * 0.5f, 0, 0.5f);
			}
		}

        

		protected virtual void UpdateRenderer(GameObject Rslt, int _value)
		{
			var rendRslt = Rslt.GetComponent<Renderer>();
			// A material copy per segment lets each carry its own texture without touching
			// m_NumMat. The texture index is _value - 1, so _value must be between 1 and the count
			// of m_LTex.
			rendRslt.material = Instantiate(m_NumMat);
			rendRslt.material.mainTexture = m_LTex[_value - 1];
		}

		protected virtual GameObject CreateNums_LL(int _value, bool _Xray10 = true)
		{
            if (m_Root == null) { return null; }
			var Rslt = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // Stripping the primitive's collider keeps each segment from adding one of its own.
            Rslt.DestroyAll<Collider>(true);
			var stch = instantiator.InstantiateComponent<ScaleTexture>(Rslt);
			stch.m_Auto = false;
			stch.m_AtRuntime = false;
			UpdateRenderer(Rslt, _value);
			
			Rslt.transform.parent = m_Root.transform;
			Rslt.transform.localRotation = Quaternion.identity;
			Rslt.transform.localPosition = Vector3.zero;
			// ScaleTexture is set to manual and computed once, after the cube is parented and
			// placed.
			stch.Compute();

			if (m_XRay)
			{
				var goXray =  CreateXRay(_value);
				
				goXray.transform.parent = Rslt.transform;
				goXray.transform.localPosition = new Vector3(0, 0, -1);
				// Mark positions are fractions of the segment length from its centre: 5 units up
				// from the base, divided by _value. For 7 this is (-3.5 + 5) / 7 ≈ 0.21; for 10
				// the 5 mark lands at 0 and the 10 mark at 0.5, the top end.
				if (_value > 5)
				{
					var goXrayM5 = CreateXRayMarks_LL(m_XRayMark2);
					goXrayM5.transform.parent = Rslt.transform;
					if (IsVertical)
					{
						goXrayM5.transform.localPosition = new Vector3(0, ((-_value) * 0.5f + 5) / _value, -1.2f);	
					}
					else
					{
						goXrayM5.transform.localPosition = new Vector3(((-_value) * 0.5f + 5) / _value, 0, -1.2f);	
					}
					
					goXrayM5.name = "Mark5";
				}
				// Compute_LL passes false only for the top 10 block of a value with no remainder,
				// so 20 shows one 10 mark and 23 shows two.
				if (_Xray10)
				{
					if (_value >= 10)
					{
						var goXrayM10 = CreateXRayMarks_LL(m_XRayMark3);
						goXrayM10.transform.parent = Rslt.transform;
						
						
						if (IsVertical)
						{
							goXrayM10.transform.localPosition = new Vector3(0, ((-_value) * 0.5f + 10) / _value, -1.2f);	
						}
						else
						{
							goXrayM10.transform.localPosition = new Vector3(((-_value) * 0.5f + 10) / _value, 0, -1.2f);	
						}

						goXrayM10.name = "Mark10";
					}
				}
			}
			return Rslt;
		}

		protected GameObject CreateXRayGo_LL(Texture2D _tex)
		{
			var Rslt = GameObject.CreatePrimitive(PrimitiveType.Cube);
			// Overlay cubes go on the XRay layer and marks on XRay2, both tagged DoNotBounds.
			Rslt.layer = LayerMask.NameToLayer("XRay");
			Rslt.tag = "DoNotBounds";
            Rslt.DestroyAll<Collider>(true);
            var stch = instantiator.InstantiateComponent<ScaleTexture>(Rslt);
			stch.m_Auto = false;
			stch.m_AtRuntime = false;

			var rendRslt = Rslt.GetComponent<Renderer>();
			rendRslt.material = Instantiate(m_NumMat);
			rendRslt.material.mainTexture = _tex;

			Rslt.transform.localRotation = Quaternion.identity;
			Rslt.transform.localPosition = Vector3.zero;
			stch.Compute();
			return Rslt;
		}

		public Texture2D GetTexInNums()
		{
			return m_TexInNums;
		} 

		public string GetSzInNums()
		{
			return m_SzInNums;
		} 

		protected GameObject CreateXRay(int _v)
		{
			// The overlay texture also uses index _v - 1; then _v unit cubes are added as its
			// children.
			var goXray = CreateXRayGo_LL(m_LTexXray[_v - 1]);
			FillXRay_LL(goXray.transform, m_TexInNums, _v);
            return goXray;

		}

		protected void FillXRay_LL(Transform _root, Texture2D _tex, int _v)
		{
			// Cubes are one world unit apart and centred on _root: for _v = 3 the offsets are -1,
			// 0 and 1.
			for (int i = 0; i < _v; i++)
			{
				var go = CreateXRayGo_LL(_tex);
				go.transform.parent = _root;
				
				if (m_IsVertival)
				{
					go.transform.position = _root.transform.position + new Vector3(0, i - _v * 0.5f + 0.5f, -0.1f);
				}
				else
				{
					go.transform.position = _root.transform.position + new Vector3(i - _v * 0.5f + 0.5f, 0, -0.1f);
				}

				// A label is added only when m_SzInNums is non-empty, offset sideways by
				// m_TextLabelOffset.
				if (m_SzInNums != "")
				{
					var txt = instantiator.InstantiatePrefabForComponent<TextMesh>(m_TextMLabel);
					txt.gameObject.layer = LayerMask.NameToLayer("XRay");
					txt.gameObject.tag = "DoNotBounds";
					txt.transform.parent = go.transform;
					
					if (m_IsVertival)
					{
						txt.transform.localPosition = new Vector3(m_TextLabelOffset, 0, -0.1f);
					}
					else
					{
						txt.transform.localPosition = new Vector3(0, m_TextLabelOffset, -0.1f);
					}

					txt.text = m_SzInNums;
				}
			}
		}

		protected GameObject CreateXRayMarks_LL(Texture2D _tex)
		{
			var Rslt = GameObject.CreatePrimitive(PrimitiveType.Cube);
			Rslt.layer = LayerMask.NameToLayer("XRay2");
			Rslt.tag = "DoNotBounds";
            Rslt.DestroyAll<Collider>(true);
            var stch = instantiator.InstantiateComponent<ScaleTexture>(Rslt);
			stch.m_Auto = false;
			stch.m_AtRuntime = false;

			var rendRslt = Rslt.GetComponent<Renderer>();
			rendRslt.material = Instantiate(m_NumMat);
			rendRslt.material.mainTexture = _tex;

			Rslt.transform.localRotation = Quaternion.identity;
			Rslt.transform.localPosition = Vector3.zero;
			stch.Compute();
			return Rslt;
		}

		public override System.Collections.Generic.List<Renderer> GetRnd()
		{
			var lRnd = new System.Collections.Generic.List<Renderer>();
			for (int i = 0; i < m_LGO.Count; i++)
			{
				lRnd.Add(m_LGO[i].GetComponent<Renderer>());
			}
			return lRnd;
		}

		/// <summary>
		/// Builds segments from the given values in order, e.g. (10, 3, 10), instead of splitting
		/// m_Value, which is left unchanged.
		/// </summary>
		public virtual void ForceReprensentation(params int[] _lV)
		{
			Clear();
			for (int i = 0; i < _lV.Length; i++)
			{
				m_LSubValue.Add(_lV[i]);
				m_LGO.Add(CreateNums_LL(_lV[i]));
			}
			var size = ComputePos();
			ComputeCol(size);

			m_LChild.Add(gameObject);

            ComputePlus();
		}

		/// <summary>
		/// Discards a forced representation and rebuilds from m_Value.
		/// </summary>
		public void Restore()
		{
			Compute_LL();
		}

        [SerializeField] protected string m_NumPrefab = "Nums"; 

        [SerializeField] protected bool m_Slicable = true;
		/// <summary>
		/// Not emptied by Clear; ShowSign calls Clean on it before walking it.
		/// </summary>
		private List<GameObject> m_LSign = new List<GameObject>();
        bool m_ShowSign = true;
        
		public void Clear()
		{
			for (int i = 0; i < m_LGO.Count; i++)
			{
				// Destroying a segment also takes the plus sign parented to it.
				Destroy(m_LGO[i]);
			}
			m_LSubValue.Clear();
			m_LGO.Clear();
			m_LChild.Clear();
			m_Root.ClearAllChild();
			ComputeCol(0);
		}

		protected virtual void Compute_LL()
		{
			Clear();
			float remain = m_Value;

			
			// NbrV gives how many 10 blocks to build, and remain, passed by reference, holds what
			// is left for the last segment, truncated to int: 23 becomes 10, 10 and 3.
			var nbr = AppUtils.NbrV(ref remain, 10);
			for (int i = 0; i < nbr; i++)
			{
				m_LSubValue.Add(10);
				bool bxray = i < nbr - 1 || remain > 0;
                m_LGO.Add(CreateNums_LL(10, bxray));
			}
			if (remain > 0)
			{
				m_LSubValue.Add((int)remain);
				m_LGO.Add(CreateNums_LL((int)remain));
			}
			var size = ComputePos();

            ComputeCol(size);

            ComputePlus();

            // m_LChild is refilled with this object after each rebuild.
            m_LChild.Add(gameObject);
        }

		/// <summary>
		/// Returns this alone when there is one segment or the split point covers every segment;
		/// otherwise new pieces replace this object, which is destroyed.
		/// </summary>
		public System.Collections.Generic.List<Nums> Split(bool _full)
		{
			var l = new System.Collections.Generic.List<Nums>();
			if (m_LSubValue.Count > 1)
			{
				int Size = 0;
				int Split = CountSplit(_full);
				if (Split < m_LSubValue.Count)
				{
					if (Split > 0)
					{
						int sizeFirst = 0;
						for (int i = 0; i < Split; i++)
						{
							sizeFirst += m_LSubValue[i];
						}
						var nFirst = NumsFactory.CreateNums(instantiator, sizeFirst, m_NumPrefab);
						// Pieces go along world y at the running total of values, so sub-values
						// 10, 3, 4 split fully sit at offsets 0, 10 and 13.
						nFirst.transform.position = this.transform.position + new Vector3(0, Size, 0);
						l.Add(nFirst);
						Size += sizeFirst;
					}
					for (int i = Split; i < m_LSubValue.Count; i++)
					{
						var nNum = NumsFactory.CreateNums(instantiator, m_LSubValue[i], m_NumPrefab);
                        nNum.transform.position = this.transform.position + new Vector3(0, Size, 0);
						
						Size += m_LSubValue[i];
						l.Add(nNum);
					}
					Destroy(this.gameObject);
				}
				else
				{
					l.Add(this);
				}
			}
			else
			{
				l.Add(this);
			}

			return l;
		}

		private int CountSplit(bool _full)
		{
			// With _full the split point is 0, so every segment becomes its own piece. Otherwise
			// it is the index after the last 10, plus one: for 10, 3, 10, 2, 4 it is 4, so the
			// first four merge into 25 and the 4 stays alone.
			int Rslt = 0;
			if (!_full)
			{
				for (int i = 0; i < m_LSubValue.Count; i++)
				{
					if (m_LSubValue[i] == 10)
					{
						Rslt = i + 1;
					}
				}
				if (Rslt > 0)
				{
					Rslt++;
				}
			}
			else
			{
				Rslt = 0;
			}
			return Rslt;
		}

		private static string Color(int _value)
		{
			string Rslt = "noir";
			switch (_value)
			{
				case 1:
					Rslt = "violet";
					break;
				case 2:
					Rslt = "jaune";
					break;
				case 3:
					Rslt = "rouge";
					break;
				case 4:
					Rslt = "vert";
					break;
				case 5:
					Rslt = "gris";
					break;
				case 6:
					Rslt = "ornage";
					break;
				case 7:
					Rslt = "bleu";
					break;
				case 8:
					Rslt = "rose";
					break;
				case 9:
					Rslt = "marron";
					break;
				case 10:
					Rslt = "noir";
					break;
				default:
					Rslt = "noir";
					break;
			}
			return Rslt;
		}

		public void Rotate(float _z)
		{
            // The root is reset before turning, so the angle is absolute, not added to the last
            // one; the pivot is m_Value / 2 above the root in world y.
            m_Root.transform.localPosition = Vector3.zero;
            m_Root.transform.rotation = Quaternion.identity;
			m_Root.transform.RotateAround(m_Root.transform.position + new Vector3(0, m_Value * 0.5f, 0), new Vector3(0, 0, 1), _z);
		}

		public float Ang()
		{
			return m_Root.transform.rotation.eulerAngles.z;
		}

        public void ShowSign(bool _value)
        {
            m_LSign.Clean();
            for (int i = 0; i < m_LSign.Count; i++)
            {
                 m_LSign[i].SetActive(_value);
            }
        }

		public void SetTextureInNums(Texture2D _tex, string _val = "")
		{
			m_SzInNums = _val;
			m_TexInNums = _tex; 
			// Rebuilds at once, so the new overlay texture and label show on the segments when
			// m_XRay is set.
			Compute_LL();
		}

		public static Nums[] Split(Nums num, int value, global::Zenject.IInstantiator instantiator)
		{
			var parent = num.transform.parent;
			Vector3 lowerPos = num.transform.position;
			// The lower piece keeps value at the source position, and the upper one gets the rest,
			// value higher in world y: 13 split at 5 gives 5 at y and 8 at y + 5.
			Vector3 upperPos = num.transform.position + new Vector3(0, value, 0);
			int lowerValue = value;
			int upperValue = num.IntValue - value;
			
			// Both pieces are cloned from the source and rebuilt by SetValue and again by
			// SetTextureInNums; the source is destroyed last, after its texture and label are
			// read.
			var n1 = instantiator.InstantiatePrefabForComponent<Nums>(num);
			n1.SetValue(lowerValue);
			n1.transform.parent = parent;
			n1.transform.position = lowerPos;
			
			var n2 = instantiator.InstantiatePrefabForComponent<Nums>(num);
			n2.SetValue(upperValue);
			n2.transform.parent = parent;
			n2.transform.position = upperPos;
			
			n1.SetTextureInNums(num.GetTexInNums(), num.GetSzInNums());
			n2.SetTextureInNums(num.GetTexInNums(), num.GetSzInNums());
			
			Destroy(num.gameObject);

			return new[] {n1, n2};
		}
	}
}
