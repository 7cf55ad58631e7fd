using UnityEngine.EventSystems;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// The drop menu of sticker and elastic spawners; a press on one of its buttons is passed on.
    /// </summary>
    public class SpawnerDropMenu : GeometryBoardDropMenu
    {
        public event System.Action<GeometrySpawnerButton, PointerEventData> OnSpawnerClicked;

        void Awake()
        {
            foreach (var spawner in GetComponentsInChildren<GeometrySpawnerButton>(true))
            {
                spawner.onPressed += (s, eventData) => OnSpawnerClicked?.Invoke(s, eventData);
            }
        }
    }
}
