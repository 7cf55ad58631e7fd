/*
 * Dragging from this object shows a beam from the object to the pointer, and releasing over a
 * sushi flips that sushi between vertical and horizontal. onDragStart fires before the beam
 * appears and onDragEnd after it is hidden, so listeners can bracket the whole gesture.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.FxSnap;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    public class SushiDragRotator : MonoBehaviour,
        IBeginDragHandler,   
        IEndDragHandler,
        IDragHandler
    {
        [SerializeField]
        private Beam fxBeam;

        public event System.Action<SushiDragRotator> onDragStart;
        public event System.Action<SushiDragRotator> onDragEnd;

        public void OnBeginDrag(PointerEventData eventData)
        {
            onDragStart?.Invoke(this);
            fxBeam.gameObject.SetActive(true);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Keeps the beam endpoint at the object's own depth so the beam stays in one plane.
            mouseWorld.z = transform.position.z;
            fxBeam.AnchorePoints(transform.position, mouseWorld);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The ray starts at the camera's depth and points along +z, so it hits the collider
            // under the pointer; only the Sushi layer is tested.
            mouseWorld.z = Camera.main.transform.position.z;
            int layerMask = 1 << LayerMask.NameToLayer("Sushi");
            RaycastHit hit;
            if (Physics.Raycast(mouseWorld, new Vector3(0, 0, 1), out hit, Mathf.Infinity, layerMask))
            {
                Sushi sushi = hit.collider.gameObject.GetComponent<Sushi>();
                if (sushi != null)
                    sushi.SetIsVertical(!sushi.IsVertical);
            }

            fxBeam.gameObject.SetActive(false);
            onDragEnd?.Invoke(this);
        }
    }
}
