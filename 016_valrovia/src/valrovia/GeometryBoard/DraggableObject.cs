/*
 * Holds the state shared by draggable board items: the RectTransform and required Collider2D
 * cached in Awake, the finger id set through SetFingerId, and a coordinate that only subclasses
 * can change through SetCoordinate.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// RequireComponent makes Unity add a Collider2D, so the GetComponent lookup in Awake finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(Collider2D))]
    public class DraggableObject : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get;
            private set;
        }
        public int fingerId
        {
            get;
            protected set;
        }
        public GeoCoordinate CurrentCoordinate
        {
            get;
            private set;
        }

        public Collider2D myCol
        {
            get;
            private set;
        }
        protected virtual void Awake()
        {
            // fingerId reads -1 until SetFingerId is first called.
            fingerId = -1;
            rectTransform = GetComponent<RectTransform>();
            myCol = GetComponent<Collider2D>();
        }

        public virtual void SetFingerId(int id)
        {
            fingerId = id;
        }

        protected void SetCoordinate(GeoCoordinate _coord)
        {
            CurrentCoordinate = _coord;
        }
    }
}
