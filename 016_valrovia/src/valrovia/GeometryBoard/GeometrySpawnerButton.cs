using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// A button that hands out a sticker or an elastic of its colour: pressing it creates the point
    /// under the finger. While its point is being dragged the button shows empty and ignores presses.
    /// </summary>
    public class GeometrySpawnerButton : MonoBehaviour, IPointerDownHandler
    {
        public GeoPointTypes spawnerType;
        public Color color = Color.white;
        public Sprite sprite;
        [SerializeField] Image icon;

        bool isActive = true;

        public event System.Action<GeometrySpawnerButton, PointerEventData> onPressed;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isActive) return;
            onPressed?.Invoke(this, eventData);
        }

        public void SetActive(bool active)
        {
            isActive = active;
            icon.enabled = active;
        }
    }
}
