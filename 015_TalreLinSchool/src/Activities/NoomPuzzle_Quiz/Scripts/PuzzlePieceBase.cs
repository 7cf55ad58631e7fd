/*
 * Turns a list of pixel coordinates into one puzzle piece. SetPnts builds a textured quad mesh
 * from the points, recenters the piece on that mesh, fits its box colliders, then builds a cache
 * object that marks the empty slot. SetCache and SetTexture must be called first, because SetPnts
 * reads the texture for UVs and the cache prefab for GenerateCache. Filling swaps the visible root
 * from the cache to the mesh and notifies the owning puzzle.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PuzzlePieceBase : MonoBehaviour
    {
        #region FIELDS

        /// <summary>
        /// Owning puzzle; when null, Filed still marks the piece but raises no puzzle events.
        /// </summary>
        public PuzzleBase m_Pzl;
        #region INJ
        [Inject] private IInstantiator instantiator;
        #endregion
        [SerializeField] private List<BoxCollider> m_LBxCol;
        [SerializeField] private MeshFilter m_MeshF;
        [SerializeField] private Renderer m_Rnd;
        [SerializeField] private GameObject m_RootFiled;

        [SerializeField] private Touchable m_Tch;

        [SerializeField] private GameObject m_RootCache;
        [SerializeField] private PzlPieceCacheBase m_CachePrefab;

        private Texture2D m_Texture;

        List<Vector3> m_LPnt = new List<Vector3>();

        /// <summary>
        /// Read by the filler's nearest-piece search, which never offers a piece with false here as
        /// a drop target.
        /// </summary>
        public bool m_IsFillable = true;


        public int Value => m_Value;

        public List<Vector3> LPnt => m_LPnt;

        public GameObject PzlPiece => m_MeshF.gameObject;

        public Touchable Tch => m_Tch;

        public bool IsField => m_IsFiled;

        public GameObject RootFiled => m_RootFiled;

        public GameObject RootCache => m_RootCache;

        public PzlPieceCacheBase CurrentCache => m_CurrentCache;

        //FIELDS
        bool m_IsFiled;
        PzlPieceCacheBase m_CurrentCache;
        /// <summary>
        /// Pixel count of the piece, set in SetPnts; the filler accepts a drop only when this
        /// equals the dragged valuable's IntValue.
        /// </summary>
        int m_Value;

        #endregion

        public virtual void SetTexture(Texture2D _tex)
        {
            m_Texture = _tex;

            m_Rnd.GetMat().mainTexture = m_Texture;
        }

        public virtual void SetCache(PzlPieceCacheBase _cache)
        {
            m_CachePrefab = _cache;
        }

        public virtual void SetPnts(List<Vector2> _lpnt)
        {
            // Lifts each 2D pixel coordinate to z 0 and defers to the Vector3 overload.
            var lPntPzl = _lpnt.ConvertList(Vct => new Vector3(Vct.x, Vct.y, 0));
            SetPnts(lPntPzl);
        }

        public virtual void SetPnts(List<Vector3> _lpnt)
        {
            m_LPnt.Clear();
            m_LPnt.AddRange(_lpnt);
            // UVs are computed from m_Texture, so SetTexture must run before this; both helpers
            // build one quad per point.
            PuzzleUtils.EditMeshPoints(ref m_MeshF, Vector2.one, _lpnt);
            PuzzleUtils.EditMeshUV(ref m_MeshF, m_Texture, _lpnt);

            // The mesh is detached and put at the world origin before measuring; the piece root
            // then moves to the mesh's bounds center, and reparenting keeps the mesh's world
            // position, so it stays in place under the filled root.
            m_MeshF.gameObject.transform.parent = null;
            m_MeshF.gameObject.transform.position = Vector3.zero;
            var bnds = m_MeshF.gameObject.BoundsRender(true);
            transform.position = bnds.center;
            m_MeshF.transform.parent = m_RootFiled.transform;

            m_LBxCol.ApplyFunc(Bx =>
            {
                Bx.FitWithRenderer(m_RootFiled);
            });

            m_Value = _lpnt.Count;

            // Runs last because caches read LPnt, Value and the mesh bounds set above.
            GenerateCache();
        }


        void GenerateCache()
        {
            m_RootCache.ClearAllChild();

            // Created through the Zenject instantiator so the cache receives its injections; the
            // prefab comes from SetCache.
            var cache = instantiator.InstantiatePrefabForComponent<PzlPieceCacheBase>(m_CachePrefab);

            cache.transform.parent = m_RootCache.transform;
            cache.transform.localPosition = PzlPiece.transform.localPosition;

            // m_CurrentCache is assigned only after Compute, so a cache's Compute cannot reach
            // itself through CurrentCache.
            cache.Compute(this);
            m_CurrentCache = cache;
        }

        /// <summary>
        /// Shows exactly one of the two roots: filled shows the mesh, unfilled shows the cache; no
        /// events fire here.
        /// </summary>
        public virtual void Filed_LL(bool _value)
        {
            m_IsFiled = _value;
            m_RootCache.gameObject.SetActive(!_value);
            m_RootFiled.gameObject.SetActive(_value);
        }


        public virtual void Filed()
        {
            Filed_LL(true);
            if (m_Pzl != null)
            {
                m_Pzl.m_OnPieceFilledPzlP?.Invoke(this);
                m_Pzl.m_OnPieceFilled?.Invoke();
            }
        }

        /// <summary>
        /// Returns the piece to the unfilled look without raising the puzzle events that Filed
        /// raises.
        /// </summary>
        public virtual void Reset()
        {
            Filed_LL(false);
        }


        /// <summary>
        /// These forward to the cache instance created in GenerateCache, not to the cache prefab
        /// reference.
        /// </summary>
        public virtual void OnSelected()
        {
            // m_CurrentCache stays null until SetPnts has run once.
            m_CurrentCache.OnSelected();
        }

        public virtual void Selected()
        {
            m_CurrentCache.Selected();
        }

        public virtual void EndSelected()
        {
            m_CurrentCache.EndSelected();
        }
    }
}
