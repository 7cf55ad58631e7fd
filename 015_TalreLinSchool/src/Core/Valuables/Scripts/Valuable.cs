/*
 * Builds the picture of a number from textured quads parented under m_Root. Compute cuts the value
 * into blocks: in normal mode each block is one quad whose texture index equals its size, up to
 * the last texture index; in unitaire mode each unit is one quad with a random texture. The quads
 * are optionally packed, Group may gather them into sub-groups, and then the computed callbacks
 * fire. SetValue stores the max before recomputing, while ForceValue only overwrites the stored
 * value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TalreLin.School.Core.Valuables.Scripts
{
    /// <summary>
    /// Valuable
    /// </summary>
    public class Valuable : ValuableBase
    {
        /// <summary>
        /// When true every unit is its own quad; otherwise one quad stands for up to m_LTex.Count -
        /// 1 units.
        /// </summary>
        public bool m_IsUnitaire = false;

        public Material m_Mat = null;
        /// <summary>
        /// In normal mode index i is used for a block of i units, and Count - 1 is a divisor in
        /// Compute, so that mode needs at least two textures.
        /// </summary>
        public List<Texture2D> m_LTex = new List<Texture2D>();
        public Transform m_Root = null;

        public Action m_OnComputed;

        /// <summary>
        /// Holds every created quad; after Group, m_LChild holds the group objects while this list
        /// still holds the quads.
        /// </summary>
        private List<Transform> m_IndividualObjects = new List<Transform>();

        public List<Transform> IndividualObjects
        {
            get { return m_IndividualObjects; }
        }

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            m_ValueMax = _valueMax;
            Compute(_value);
        }

        public void ForceValue(float _value)
        {
            m_Value = _value;
        }

        // Set

        protected virtual void Clear()
        {
            if (m_Root != null)
            {
                m_Root.gameObject.ClearAllChild();
            }
            m_LChild.Clear();
            m_IndividualObjects.Clear();
            // Click handlers are dropped on each clear, so they must be attached again after every
            // recompute.
            m_OnClicked = null;
        }
        protected virtual void Compute(float _Value)
        {
            if (m_ClearOnChange) this.Clear();

            this.m_Value = _Value;

            int maxValue = m_IsUnitaire ? 1 : m_LTex.Count - 1;

            // With 11 textures (maxValue 10): 23 gives count 3 and lastMod 3, so two 10-quads and
            // a 3-quad; 20 gives two 10-quads, as a zero remainder becomes 10; 0 gives one
            // texture-0 quad in normal mode and none in unitaire mode.
            int count = Mathf.CeilToInt(m_Value / maxValue);

            if (count == 0 && !m_IsUnitaire) count = 1;

            int lastMod = this.IntValue % maxValue;
            if (_Value != 0)
            {
              lastMod = lastMod == 0 ? maxValue : lastMod;
            }
            
            int itex = 0;

            // Create
            for (int i = 0; i < count - 1; i++)
            {
                itex = m_IsUnitaire ? UnityEngine.Random.Range(0, m_LTex.Count) : maxValue;

                m_LChild.Add(this.CreateObj(itex));
            }

            if (count > 0)
            {
                itex = m_IsUnitaire ? UnityEngine.Random.Range(0, m_LTex.Count) : lastMod;

                m_LChild.Add(this.CreateObj(itex));
            }

            // Pack All

            if (m_PrePack) new Packer() { m_FitScale = false }.Pack_LL(m_LChild);

            // Pack Sub
            if (m_SubGroup && m_LChild.Count > 2) this.Group();

            // After Compute
            if (m_OnComputedLGO != null) m_OnComputedLGO(m_LChild);
            if (m_OnComputed != null) m_OnComputed();
        }

        protected virtual GameObject CreateObj(int _idx, float _ScaleTexture = 1f)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            
            go.DestroyAll<Collider>();
            
            // Each quad gets its own material copy, so setting its texture leaves m_Mat and the
            // other quads unchanged.
            var mat = Material.Instantiate(m_Mat);

            mat.mainTexture = m_LTex[_idx];

            go.GetComponent<Renderer>().material = mat;

            this.SetParent(go);
            go.transform.localPosition = new Vector3(0, 0, -0.1f);
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;

            var scl = instantiator.InstantiateComponent<ScaleTexture>(go);
            scl.m_AtRuntime = false;
            scl.m_Auto = false;
            scl.m_Scale = _ScaleTexture;
            scl.Compute();

            go.name = m_LTex[_idx].name;

            m_IndividualObjects.Add(go.transform);

            return go;
        }

        protected virtual void SetParent(GameObject _child)
        {
            _child.transform.parent = m_Root;
        }

        /// <summary>
        /// Make group if more than 2 objects
        /// </summary>
        protected void Group()
        {
            // Assume we need 3 group
            int groupNbr = 3;

            // lnb holds each sub-group's size in order; in every branch the sizes add up to the
            // child count, so the move loop below uses up all children.
            List<int> lnb = new List<int>();
            int nbObj = m_LChild.Count;

            // Up to five children: three groups of ceil(30%) of what remains, with a single
            // leftover joining the last group; 5 gives 2, 1, 2 and 4 gives 2, 1, 1.
            if (nbObj <= 5)
            {
                for (int i = 0; i < groupNbr; i++)
                {
                    // Calculate nb of unit in each group
                    float ratio = 0.3f;
                    lnb.Add(Mathf.CeilToInt((nbObj * ratio)));
                    nbObj -= lnb[i];
                }

                if (nbObj == 1)
                {
                    lnb[lnb.Count - 1] += 1;
                    nbObj = 0;
                }
                else if (nbObj > 0)
                {
                    lnb.Add(nbObj);
                }
            }
            else if (nbObj > 5 && nbObj <= 20)
            {
                // Nbr de group
                groupNbr = ((nbObj - 1) / 5) + 1;

                // Six to twenty children: groups of five with the remainder last, so 13 gives 5,
                // 5, 3.
                for (int i = 0; i < groupNbr - 1; i++)
                {
                    lnb.Add(5);
                }

                lnb.Add(nbObj - (lnb.Count * 5));
            }
            else if (nbObj > 20)
            {
                // Over twenty: groups of ten, with a remainder above five split into 5 and the
                // rest; 37 gives 10, 10, 10, 5, 2.
                groupNbr = ((nbObj - 1) / 10) + 1;

                for (int i = 0; i < groupNbr - 1; i++)
                {
                    lnb.Add(10);
                }

                int diff = (nbObj - (lnb.Count * 10));

                if (diff > 5)
                {
                    lnb.Add(5);
                    diff -= 5;
                }

                lnb.Add(diff);

            }

            // Create go and move

            List<GameObject> lGo = new List<GameObject>();
            for (int i = 0; i < lnb.Count; i++)
            {
                var child = new GameObject("V" + i);

                this.SetParent(child);
                child.transform.localPosition = Vector3.zero;
                child.transform.localScale = Vector3.one;

                // Temporary collider that gives the Packer its area; it is destroyed once the
                // group is packed and circled.
                var bxC = instantiator.InstantiateComponent<BoxCollider>(child);

                List<GameObject> lGo2 = new List<GameObject>();
                for (int j = 0; j < lnb[i]; j++)
                {
                    // Always takes the front child, so each group takes the next run of children
                    // in list order.
                    lGo2.Add(m_LChild[0]);
                    m_LChild[0].transform.parent = child.transform;
                    m_LChild.RemoveAt(0);
                }

                new Packer(bxC)
                {
                    m_AllowFill = false,
                    m_AllowReduce = false,
                    m_Recenter = true,
                    m_FitScale = false,
                    m_IterationNbr = 10,
                    m_SclCol = 1,
                    m_ZPos = 0f,
                }.Pack(lGo2, null);

                // Circle arround
                var circle = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SubGroupGo"));
                var bnds = child.BoundsRender();
                circle.transform.parent = child.transform;
                circle.transform.localPosition = Vector3.zero;
                // The hidden circle is scaled to 1.4 times the larger side of the group's rendered
                // bounds.
                circle.transform.localScale = Vector3.one * Mathf.Max(bnds.size.x, bnds.size.y) * 1.4f;
                circle.GetComponent<Renderer>().enabled = false;

                UnityEngine.Object.Destroy(bxC);

                lGo.Add(child);

            }

            m_LChild.Clear();
            m_LChild.AddRange(lGo);
        }
    }
}
