/*
 * Spawns a random number of textured, touchable quads that all use one texture picked at random,
 * then packs them inside the spawn area's box collider. Each generation first destroys the
 * previous batch, so m_LShape holds only the current shapes. The colliders of that batch can be
 * switched on and off as a group.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using System;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class ShapeGenerator : MonoBehaviour
    {
        /// <summary>
        /// Textures used by the parameterless GenerateShapes.
        /// </summary>
        public List<Texture2D> m_LTexShape = new List<Texture2D>();

        public GameObject m_SpawnArea;

        public List<GameObject> m_LShape = new List<GameObject>();

        public Material m_ShapeMat;

        /// <summary>
        /// Bounds for Random.Range: the maximum is exclusive for ints, so with min 1 and max 4 the
        /// count is 1 to 3. When min equals max, the count is min.
        /// </summary>
        public int m_NbrMaxToGenerate = 1;
        public int m_NbrMinToGenerate = 1;

        //Packer
        public bool m_Recenter = true;
        /// <summary>
        /// Packing settings copied onto each new Packer in ComputeLPos.
        /// </summary>
        public bool m_FitScale;
        public int m_IterNbr = 3;
        public float m_Scl = 1.3f;

        [Inject]
        private IInstantiator instantiator;

        /// <summary>
        /// A new packer is built from the spawn area's BoxCollider on every call, and it arranges
        /// the current shapes.
        /// </summary>
        public void ComputeLPos()
        {
            BoxCollider _boxCollider = m_SpawnArea.GetComponent<BoxCollider>();
            Packer _pack = new Packer(_boxCollider);
            _pack.m_IterationNbr = m_IterNbr;
            _pack.m_FitScale = m_FitScale;
            _pack.m_Recenter = m_Recenter;
            _pack.m_SclCol = m_Scl;
            _pack.Pack(m_LShape, null);
        }

        GameObject CreatShape(Texture2D _shape)
        {
            GameObject _gL = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // Each quad gets its own material instance, so setting its texture leaves the shared
            // m_ShapeMat unchanged.
            _gL.GetComponent<Renderer>().material = Instantiate(m_ShapeMat);
            _gL.GetComponent<Renderer>().material.mainTexture = _shape;
            var scaler = _gL.AddComponent<ScaleTexture>();
            scaler.m_Auto = false;
            scaler.Compute();
            // The component is added through the instantiator so that its injected fields are
            // filled.
            instantiator.InstantiateComponent<Touchable>(_gL);
            // The quad primitive comes with a MeshCollider, which is handled here before a trigger
            // BoxCollider takes its place.
            GameObjectExtension.DestroyAll<MeshCollider>(_gL, true);
            instantiator.InstantiateComponent<BoxCollider>(_gL);
            _gL.GetComponent<BoxCollider>().isTrigger = true;
            return _gL;
        }

        public void ActiveCollider(bool _value)
        {
            for (int i = 0; i < m_LShape.Count; i++)
            {
                // Null checks skip entries that have already been destroyed.
                if (m_LShape[i] != null)
                {
                    BoxCollider _bC = m_LShape[i].GetComponent<BoxCollider>();

                    if (_bC != null)
                    {
                        _bC.enabled = _value;
                    }
                }
            }
        }

        void GenerateShapes_LL(int _nbr, Texture2D _shape)
        {
            // Clears the previous batch before adding the new one.
            Destroy();

            GameObject _go = null;

            for (int i = 0; i < _nbr; i++)
            {
                _go = CreatShape(_shape);
                m_LShape.Add(_go);
            }
        }

        public void Destroy()
        {
            for (int i = 0; i < m_LShape.Count; i++)
            {
                // This resolves to UnityEngine.Object.Destroy, which removes each object at the
                // end of the frame. The list itself is cleared at once.
                Destroy(m_LShape[i]);
            }

            m_LShape.Clear();
        }

        public void GenerateShapes(List<Texture2D> _LTex)
        {
            // The list must not be empty; with no textures, index 0 is read from an empty list.
            int _randTex = UnityEngine.Random.Range(0, _LTex.Count);
            GenerateShapes_LL(UnityEngine.Random.Range(m_NbrMinToGenerate,m_NbrMaxToGenerate), _LTex[_randTex]);
            ComputeLPos();
        }

        public void GenerateShapes(params Texture2D[] _ATex)
        {
            List<Texture2D> _LTex = _ATex.ToList<Texture2D>();
            GenerateShapes(_LTex);
        }

        /// <summary>
        /// Calling GenerateShapes() with no arguments binds to this overload, not to the params
        /// one, so it uses m_LTexShape.
        /// </summary>
        public void GenerateShapes()
        {
            GenerateShapes(m_LTexShape);
        }
    }
}
