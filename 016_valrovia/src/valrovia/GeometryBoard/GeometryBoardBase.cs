using UnityEngine;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// A board of pegs (one per BoardyTypes); GeometryBoardMain keeps one per type and activates
    /// the selected one. Its own collider lets a tap on the board start a wave.
    /// </summary>
    public abstract class GeometryBoardBase : MonoBehaviour
    {
        public BoardyTypes boardyType;

        [SerializeField] protected GeometryBoardPoint pointPrefab;
        [SerializeField] protected RectTransform pointParent;
        [SerializeField] protected GameObject grid;
        [SerializeField] protected GameObject coordGrid;

        /// <summary>
        /// The pegs by grid index; an entry may be null where the board shape has no peg.
        /// </summary>
        public GeometryBoardPoint[,] BoardPoints { get; protected set; }

        /// <summary>
        /// Distance between two neighbouring pegs (0 when the board has no regular grid).
        /// </summary>
        public float gridSpace { get; protected set; }

        public abstract void InitBoard(int size0, int size1);

        public virtual void ShowHideGrid(bool show)
        {
            grid.SetActive(show);
        }

        public virtual void ShowHideCoordGrid(bool show)
        {
            coordGrid.SetActive(show);
        }

        protected GeometryBoardPoint CreatePoint(GeoCoordinate coord)
        {
            var point = Instantiate(pointPrefab, pointParent, false);
            point.Init(coord);
            point.SetBoardCoordinate(coord);
            return point;
        }

        /// <summary>
        /// The peg closest to a geo point, in world space.
        /// </summary>
        public GeometryBoardPoint GetClosestBoardPoint(GeometryBoardGeoPoint point, bool activeOnly)
        {
            GeometryBoardPoint closest = null;
            float best = float.MaxValue;
            foreach (var p in BoardPoints)
            {
                if (p == null || (activeOnly && !p.gameObject.activeSelf)) continue;
                float dist = Vector2.Distance(point.transform.position, p.transform.position);
                if (dist < best)
                {
                    best = dist;
                    closest = p;
                }
            }
            return closest;
        }

        /// <summary>
        /// The peg closest to an anchored position; with includeSamePosition false, a peg standing
        /// on that position is skipped (this gives a peg's nearest neighbour).
        /// </summary>
        public GeometryBoardPoint GetClosestBoardPointByAnchoredPos(Vector2 anchoredPos, bool includeSamePosition, bool activeOnly)
        {
            GeometryBoardPoint closest = null;
            float best = float.MaxValue;
            foreach (var p in BoardPoints)
            {
                if (p == null || (activeOnly && !p.gameObject.activeSelf)) continue;
                float dist = Vector2.Distance(anchoredPos, p.RectTransform.anchoredPosition);
                if (!includeSamePosition && dist < 0.001f) continue;
                if (dist < best)
                {
                    best = dist;
                    closest = p;
                }
            }
            return closest;
        }
    }
}
